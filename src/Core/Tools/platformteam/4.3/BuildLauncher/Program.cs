/*
 * Asks the user for build options at the console and raises an automation event through a service
 * controller. When the first argument is "/u", Main sends an "update" event and asks nothing.
 * Otherwise it walks up from the current directory looking for platformteam.branchproj, offers
 * that project's Branch items as a numbered menu, and falls back to a typed branch name if no such
 * file is found. The target, flavor and signing answers are appended to the event's Info string as
 * space-prefixed key=value pairs. The event is raised only after the user types their own user
 * name.
 */
using System;
using Microsoft.SPOT.Automation.System.Common;
using Microsoft.Build.BuildEngine;
using System.Collections.Generic;
using System.IO;

namespace BuildLauncher
{
    class Program
    {
        static void Main(string[] args)
        {
            // No arguments, or any first argument other than "/u", selects the interactive path.
            bool useBaseAutomationScripts = (args.Length <= 0 || args[0] != "/u");

            if (!useBaseAutomationScripts)
            {
                // Update mode passes null event args and skips every prompt.
                IServiceControllerFactory.GetServiceController().OnAutomationEvent("update", null);
                return;
            }

            string projectFile = FindBranchProject();
            string branch = null;
            MFEventArgs e = new MFEventArgs();


            //Get Branch
            if (projectFile == null)
            {
                branch = QueryBranch();
            }
            else
            {
                branch = QueryBranchFromProject(projectFile);
            }

            //Get Target
            string target = QueryTarget();
            // Choosing "All" adds nothing to Info, so BranchTarget is omitted; choosing Platform
            // appends " BranchTarget=Platform".
            if (target != "All")
            {
                e.Info = e.Info + " BranchTarget=" + target;
            }

            //Setup single build flavor option
            string singleBuildFlavor = null;

            // The SDK target offers only Debug and RTM; every other target also offers Release.
            if(target == "SDK")
            {
                singleBuildFlavor = QuerySdkFlavor();
            }
            else
            {
                singleBuildFlavor = QueryFlavor();
            }

            // As with the target, "All" leaves SingleBuildFlavor out of Info.
            if (singleBuildFlavor != "All")
            {
                e.Info = e.Info + " SingleBuildFlavor=" + singleBuildFlavor;
            }

            string sign = QuerySign();

            // Only "true" adds a key; answering "false" leaves Info unchanged.
            if( sign == "true")
            {
                e.Info += " SignBuild=true"; 
            }

            //Get Confirmation
            if (branch != null)
            {
                Console.WriteLine("Please confirm that you wish to build the {0} branch by typing your alias", branch);
                Console.Write(">");

                string confirm = Console.ReadLine();

                // The typed text is compared with Environment.UserName ignoring case, so "ABC"
                // matches a user name of "abc".
                if (confirm.ToLower() != Environment.UserName.ToLower())
                {
                    Console.WriteLine("Sorry the alias does not match");
                    return;
                }
                else
                {
                    Console.WriteLine("Building the {0} branch", branch);
                }

                //Start the build
                IServiceControllerFactory.GetServiceController().OnAutomationEvent(branch, e);
            }
        }

        static string QueryBranch()
        {
            Console.WriteLine("Unable to find the platformteam.branchproj file in your path.  Please enter the name of the branch you wish to build");
            Console.Write(">");
            return Console.ReadLine();
        }

        static string QueryBranchFromProject(string projectFile)
        {
            // Only evaluated items named Branch are used; each item's Include value becomes one
            // menu entry, in the order the project yields them.
            Microsoft.Build.BuildEngine.Project p = ProjectLoader.LoadProject(projectFile);

            List<string> branches = new List<string>();

            foreach (BuildItem branch in p.GetEvaluatedItemsByName("Branch"))
            {
                branches.Add(branch.Include);
            }

            return NumberMenu("branch", branches);
        }

        static string FindBranchProject()
        {
            string currentPath = Environment.CurrentDirectory;
            string projectFile = null;

            // Moves the process working directory up one level per pass so the relative
            // File.Exists call checks each ancestor in turn; the loop stops at the path root.
            while (Environment.CurrentDirectory != Path.GetPathRoot(Environment.CurrentDirectory))
            {
                if (File.Exists("platformteam.branchproj"))
                {
                    break;
                }

                DirectoryInfo parent = new DirectoryInfo(Environment.CurrentDirectory);
                Environment.CurrentDirectory = parent.Parent.FullName;
            }

            // This check is repeated after the loop so that a file sitting in the root directory
            // is still found; if the search reached the root without finding it, projectFile stays
            // null.
            if (File.Exists("platformteam.branchproj"))
            {
                projectFile = Path.Combine(Environment.CurrentDirectory, "platformteam.branchproj");
            }

            // Restores the starting directory whether or not the file was found, so later relative
            // paths resolve as before.
            Environment.CurrentDirectory = currentPath;

            return projectFile;

        }

        static string QueryTarget()
        {
            string selectionType = "target";
            List<string> choices = new List<string>();
            choices.Add("SDK");
            choices.Add("CLR");
            choices.Add("Platform");
            choices.Add("Port");
            choices.Add("All");

            return NumberMenu(selectionType, choices);
        }

        static string QuerySdkFlavor()
        {
            string selectionType = "flavor";
            List<string> choices = new List<string>();
            choices.Add("Debug");
            choices.Add("RTM");
            choices.Add("All");
            return NumberMenu(selectionType, choices);
        }

        static string QueryFlavor()
        {
            string selectionType = "flavor";
            List<string> choices = new List<string>();
            choices.Add("Debug");
            choices.Add("Release");
            choices.Add("RTM");
            choices.Add("All");
            return NumberMenu(selectionType, choices);            
        }

        static string QuerySign()
        {
            // This text is placed into the prompt "Please select a {0} by entering the number".
            string selectionType = "choice on CodeSigning the build";
            List<string> choices = new List<string>();
            choices.Add("true");
            choices.Add("false");
            return NumberMenu(selectionType, choices);  
       }

        static string NumberMenu(string selectionType, List<string> choices)
        {
            // Maps 1-based menu numbers to choices; the map is filled on the first pass, and on
            // later passes the keys already exist, so nothing is added twice.
            Dictionary<int, string> dict = new Dictionary<int,string>();

            while (true)
            {
                int i = 1;
                Console.WriteLine("Please select a {0} by entering the number", selectionType);
                foreach (string choice in choices)
                {
                    if (!dict.ContainsKey(i))
                    {
                        dict.Add(i, choice);
                    }
                    
                    Console.WriteLine("{0}.\t{1}", i, choice);
                    i++;
                }

                Console.Write(">");
                int selectedChoice = 0;

                try
                {
                    // Input that is not an integer throws, and the loop starts over and prints the
                    // menu again.
                    selectedChoice = int.Parse(Console.ReadLine());
                }
                catch
                {
                    continue;
                }

                // Numbers outside the list, such as 0 or 6 when there are five choices, also print
                // the menu again, so the method returns only a listed choice.
                if (!dict.ContainsKey(selectedChoice))
                {
                    continue;      
                }

                return dict[selectedChoice];
            }
        }
    }
}
