/*
 * Loads each listed assembly and finds the types whose direct base class is
 * System.Web.Mvc.Controller. For each public instance method declared on such a type, it fills a
 * fresh copy of the template text by replacing $-delimited placeholders. All filled copies for one
 * controller are joined into a single .js file. That file goes under the deployment path, in a
 * folder built from the namespace starting at "Controllers". The single shared instance holds no
 * fields, so calls share no state.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;

namespace AjaxCodeBuilder
{
    public class CodeBuilderService
    {
        /// <summary>
        /// Only instance; the private constructor below keeps callers on GetService.
        /// </summary>
        private static readonly CodeBuilderService scriptGenerator = new CodeBuilderService();

        public static CodeBuilderService GetService()
        {
            return scriptGenerator;
        }

        private CodeBuilderService()
        {
        }


        /// <summary>
        /// The namespace must contain "Controllers" and the type name "Controller", else Substring
        /// gets -1 and throws outside the try, which stops all remaining assemblies.
        /// </summary>
        public void GenerateScriptControllerStub(string deploymentBasePath, string[] dllArray, string templatePathName)
        {
            foreach (string dllFilePath in dllArray)
            {
                Assembly asm = Assembly.LoadFile(Path.GetFullPath(dllFilePath));
                // The template is read again for each assembly, and every method below starts from
                // this same unmodified text.
                string fileContent = File.ReadAllText(Path.GetFullPath(templatePathName));
                // Only direct subclasses match, so a controller inheriting from an intermediate
                // base class is skipped.
                var controllerMethodsList = from type in asm.GetTypes()
                        where type.BaseType != null && "System.Web.Mvc.Controller".Equals(type.BaseType.FullName)
                        select type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                foreach (MethodInfo[] controllerMethods in controllerMethodsList)
                {
                    string scriptForAllMethod = "";

                    string controllerName = "";
                    string controllerNameNamespace = "";
                    string controllerBaseUrl = "";
                    string methodPathFullName = "";
                    string className = "";
                    string baseUrl = "";
                    string parameterListOnly = "";
                    string parameterListAppending = "";
                    string parameterListQuery = "";

                    foreach (MethodInfo methodInfo in controllerMethods)
                    {
                        object[] methodAttributes = methodInfo.GetCustomAttributes(true);

                        // The controller-level values are set from the first method only; a
                        // controller with no declared public methods keeps an empty name and gets
                        // no file.
                        if (controllerName.Equals(""))
                        {
                            controllerName = methodInfo.DeclaringType.Name;
                            // "HomeController" becomes "Home", which is the URL prefix.
                            controllerBaseUrl = controllerName.Substring(0, controllerName.LastIndexOf("Controller"));
                            controllerNameNamespace = methodInfo.DeclaringType.Namespace;
                            controllerNameNamespace = controllerNameNamespace.Replace('.', Path.DirectorySeparatorChar);
                            // "App.Controllers.Admin" becomes "Controllers\Admin" with a backslash
                            // separator, the subfolder for the output file.
                            controllerNameNamespace = controllerNameNamespace.Substring(controllerNameNamespace.IndexOf("Controllers"));
                            methodPathFullName = methodInfo.DeclaringType.Namespace.Substring(methodInfo.DeclaringType.Namespace.IndexOf("Controllers")).Replace(".", "") + controllerName;
                        }

                        ParameterInfo[] paramInfoArray = methodInfo.GetParameters();

                        string parameterListOnly_tmp = "";
                        string parameterListQuery_tmp = "";

                        foreach (ParameterInfo param in paramInfoArray)
                        {
                            parameterListOnly_tmp += param.Name + ",";
                            // For parameters a and b this builds "a='+a+'&b='+b+'&" as JavaScript
                            // string-concatenation text.
                            parameterListQuery_tmp += param.Name + "='+" + param.Name + "+'&";
                        }

                        if (!parameterListOnly_tmp.Equals(""))
                        {
                            parameterListOnly_tmp = parameterListOnly_tmp.Substring(0, parameterListOnly_tmp.Length - 1);
                            parameterListQuery_tmp = parameterListQuery_tmp.Substring(0, parameterListQuery_tmp.Length - 3);
                        }
                        
                        // Example: "App_Controllers_Admin_HomeController_IndexActionClass".
                        className = methodInfo.DeclaringType.Namespace.Replace(".", "_") + "_" + controllerName + "_" + methodInfo.Name + "ActionClass";
                        // Example: "Home/Index".
                        baseUrl = controllerBaseUrl + "/" + methodInfo.Name;

                        parameterListOnly = parameterListOnly_tmp;
                        // With parameters, $parameterListAppending$ becomes ",a,b" and
                        // $parameterListQuery$ becomes "+'&a='+a+'&b='+b". Without parameters,
                        // both become empty, so the template must read correctly either way.
                        if (!parameterListOnly.Equals(""))
                        {
                            parameterListAppending = "," + parameterListOnly;
                            parameterListQuery = "+'&" + parameterListQuery_tmp;
                        }
                        else
                        {
                            parameterListAppending = "";
                            parameterListQuery = "";
                        }

                        string script_temporary = fileContent;


                        script_temporary = script_temporary.Replace("$className$", className);
                        script_temporary = script_temporary.Replace("$baseUrl$", baseUrl);
                        script_temporary = script_temporary.Replace("$parameterListOnly$", parameterListOnly);
                        script_temporary = script_temporary.Replace("$parameterListAppending$", parameterListAppending);
                        script_temporary = script_temporary.Replace("$parameterListQuery$", parameterListQuery);

                        // Each method's filled copy is separated from the next by a newline.
                        scriptForAllMethod += script_temporary + "\n";
                    }

                    string directoryPath = deploymentBasePath + Path.DirectorySeparatorChar + controllerNameNamespace;
                    if (controllerName != "")
                    {
                        string filename = directoryPath + Path.DirectorySeparatorChar + controllerName + ".js";
                        try
                        {
                            if (!Directory.Exists(directoryPath))
                            {
                                // Try to create the directory.
                                Directory.CreateDirectory(directoryPath);
                            }

                            // An existing file is removed first, so each run fully replaces the
                            // controller's script.
                            if (File.Exists(filename))
                            {
                                File.Delete(filename);
                            }
                            using (FileStream fs = File.Create(filename))
                            {
                                // The header line is placed before all method scripts.
                                Byte[] info = new UTF8Encoding(true).GetBytes("//This is auto generation file, please don't change it Manually\n" + scriptForAllMethod);
                                fs.Write(info, 0, info.Length);
                            }
                        }
                        catch (Exception e)
                        {
                            // Directory or file errors are printed, and processing continues with
                            // the next controller.
                            Console.WriteLine(e.ToString());
                        }
                    }
                }
            }
        }

    }
}
