/*
 * Command-line entry point that needs at least three arguments, prints usage and returns 1 when
 * fewer are given, and otherwise hands them to the code builder service and returns 0.
 */
using System;
using System.Linq;

namespace AjaxCodeBuilder
{
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: AjaxCodeBuilder <deploymentBasePath> <templatePath> <assembly.dll> [<assembly.dll> ...]");
                return 1;
            }

            string deploymentBasePath = args[0];
            string templatePathName = args[1];
            // Every argument after the first two is an assembly path, so three arguments give a
            // one-element array.
            string[] dllArray = args.Skip(2).ToArray();
            CodeBuilderService.GetService().GenerateScriptControllerStub(deploymentBasePath, dllArray, templatePathName);
            return 0;
        }
    }
}
