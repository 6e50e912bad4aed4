// Stand-in for the build-automation service's client library: loads a project with the framework's MSBuild engine.
using Microsoft.Build.BuildEngine;

namespace Microsoft.SPOT.Automation.System.Common
{
    public static class ProjectLoader
    {
        public static Project LoadProject(string projectFile)
        {
            Project project = new Engine().CreateNewProject();
            project.Load(projectFile);
            return project;
        }
    }
}
