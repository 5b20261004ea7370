/*
 * Each test builds scripts from this test assembly into its own temporary folder and checks the
 * generated files. The sample controllers compiled into the same assembly are the input. Generate
 * writes a small template of placeholders into that folder, runs the service, and returns the
 * Controllers folder whose files the tests read. Two tests redirect the console to capture usage
 * text or logged failures.
 */
using System;
using System.IO;
using System.Linq;
using AjaxCodeBuilder;
using Xunit;

namespace AjaxCodeBuilder.Tests
{
    public class CodeBuilderServiceTests : IDisposable
    {
        /// <summary>
        /// The folder name is random, and xUnit creates a new instance for each test, so every test
        /// gets a separate folder. The constructor creates it, and Dispose deletes it with all its
        /// contents.
        /// </summary>
        private readonly string deploymentBasePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Pointing the generator at this assembly makes the sample controllers the code that gets
        /// scanned.
        /// </summary>
        private readonly string testAssembly = typeof(CodeBuilderServiceTests).Assembly.Location;

        public CodeBuilderServiceTests()
        {
            Directory.CreateDirectory(deploymentBasePath);
        }

        public void Dispose()
        {
            Directory.Delete(deploymentBasePath, true);
        }

        private string Generate(string template)
        {
            // Keeping the template inside the temporary folder means Dispose removes it too.
            string templatePathName = Path.Combine(deploymentBasePath, "template.txt");
            File.WriteAllText(templatePathName, template);
            CodeBuilderService.GetService().GenerateScriptControllerStub(deploymentBasePath, new[] { testAssembly }, templatePathName);
            return Path.Combine(deploymentBasePath, "Controllers");
        }

        [Fact]
        public void MainWritesOneScriptPerControllerWithTheShippedTemplate()
        {
            // The shipped template is read from the test run's base directory rather than written
            // inline.
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ActionTemplate.tmpl");

            int exitCode = Program.Main(new[] { deploymentBasePath, template, testAssembly });

            string script = File.ReadAllText(Path.Combine(deploymentBasePath, "Controllers", "HomeController.js"));
            Assert.Equal(0, exitCode);
            Assert.StartsWith("//This is auto generation file, please don't change it Manually\n", script);
            Assert.Contains("function Shop_Controllers_HomeController_IndexActionClass(callback) {", script);
            Assert.Contains("function Shop_Controllers_HomeController_FindActionClass(callback,name,page) {", script);
            Assert.Contains("request.open('GET', '/Home/Find?'+'&name='+name+'&page='+page, true);", script);
        }

        [Fact]
        public void MainWithTooFewArgumentsPrintsUsage()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            // Two arguments are below the three required, so Main takes the usage path and returns
            // 1.
            Assert.NotEqual(0, Program.Main(new[] { "out", "template" }));
            Assert.StartsWith("Usage:", output.ToString());
        }

        [Fact]
        public void PlaceholdersAreFilledForActionsWithAndWithoutParameters()
        {
            // The template joins all five placeholders with bars, so each action's output can be
            // matched as one whole line.
            string script = File.ReadAllText(Path.Combine(Generate("$className$|$baseUrl$|$parameterListOnly$|$parameterListAppending$|$parameterListQuery$"), "HomeController.js"));

            // Index has no parameters, so the three parameter placeholders come out empty and
            // leave only the bars, as in "...IndexActionClass|Home/Index|||".
            Assert.Contains("\nShop_Controllers_HomeController_IndexActionClass|Home/Index|||\n", script);
            // For Find(name, page) the list alone is "name,page", the appending form adds a
            // leading comma, and the query form builds "+'&name='+name+'&page='+page".
            Assert.Contains("\nShop_Controllers_HomeController_FindActionClass|Home/Find|name,page|,name,page|+'&name='+name+'&page='+page\n", script);
        }

        [Fact]
        public void SubNamespaceControllerLandsInItsFolder()
        {
            // Shop.Controllers.Admin.UsersController with action List becomes
            // Shop_Controllers_Admin_UsersController_ListActionClass. Its base URL drops the
            // Controller suffix to give Users/List.
            string script = File.ReadAllText(Path.Combine(Generate("$className$ $baseUrl$"), "Admin", "UsersController.js"));

            Assert.Contains("Shop_Controllers_Admin_UsersController_ListActionClass Users/List", script);
        }

        [Fact]
        public void OnlyControllersWithDirectBaseAndPublicActionsGetAScript()
        {
            string controllers = Generate("$className$");

            // GetFiles lists only top-level files, so the Admin subfolder is not counted here.
            // Empty, Derived and Plain controllers are expected to produce no script.
            Assert.Equal(new[] { "HomeController.js" }, Directory.GetFiles(controllers).Select(Path.GetFileName));
        }

        [Fact]
        public void IoFailureIsLoggedAndOtherControllersAreStillWritten()
        {
            // A directory sitting at the HomeController.js path makes writing that file fail.
            Directory.CreateDirectory(Path.Combine(deploymentBasePath, "Controllers", "HomeController.js"));
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            string controllers = Generate("$className$");

            Assert.Contains("HomeController.js", output.ToString());
            Assert.True(File.Exists(Path.Combine(controllers, "Admin", "UsersController.js")));
        }
    }
}
