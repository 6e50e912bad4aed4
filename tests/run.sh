#!/usr/bin/env bash
# Builds BuildLauncher and runs it under mono as a user does, answers typed on standard input.
cd "$(dirname "$0")/.." || exit 1
dotnet build -c Release src/Core/Tools/platformteam/4.3/BuildLauncher/BuildLauncher.csproj >/dev/null || { echo "build failed"; exit 1; }
exe=$PWD/src/Core/Tools/platformteam/4.3/BuildLauncher/bin/Release/net48/BuildLauncher.exe
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
passed=0
failed=0

# run <folder> <answers> [arguments]: what the tool prints, its ">" prompts taken off the line starts
run() { out=$(cd "$1" && printf "$2" "$(id -un)" | timeout 30 mono "$exe" "${@:3}" 2>&1 | sed 's/^>*//'); }
has() { grep -qxF -- "$1" <<<"$out"; }
result() {
    if [ "$2" = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL: %s\n%s\n' "$1" "$out"; fi
}

# Job 1: the branch menu, started below platformteam.branchproj; a word and an unlisted number show the menu again.
mkdir -p "$tmp/tree/sub"
cat > "$tmp/tree/platformteam.branchproj" <<'PROJ'
<Project xmlns="http://schemas.microsoft.com/developer/msbuild/2003">
  <ItemGroup>
    <Branch Include="main" />
    <Branch Include="dev" />
  </ItemGroup>
</Project>
PROJ
run "$tmp/tree/sub" 'x\n9\n2\n1\n2\n1\n%s\n'
has $'1.\tmain' && has $'2.\tdev' && [ "$(grep -c 'select a branch' <<<"$out")" = 3 ] &&
    has 'Building the dev branch' && has 'Automation event dev: BranchTarget=SDK SingleBuildFlavor=RTM SignBuild=true'
result "job 1: branch menu" $?

# Job 2: no platformteam.branchproj on the way up; target All, flavor All and no signing leave Info empty.
mkdir "$tmp/plain"
run "$tmp/plain" 'feature\n5\n4\n2\n%s\n'
has 'Building the feature branch' && has 'Automation event feature:'
result "job 2: typed branch" $?

run "$tmp/plain" 'feature\n1\n1\n1\nnot-the-alias\n'
has 'Sorry the alias does not match' && ! grep -q 'Automation event' <<<"$out"
result "alias refused" $?

# Job 3: /u asks nothing and raises update with no event data.
run "$tmp/plain" '' /u
[ "$out" = 'Automation event update:' ]
result "job 3: update" $?

echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
