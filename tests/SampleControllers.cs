/*
 * Sample controllers compiled into the test assembly, each covering a case the generator must
 * include or skip.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Shop.Controllers
{
    public class HomeController : Controller
    {
        public string Index()
        {
            return "index";
        }

        public string Find(string name, int page)
        {
            return name + page;
        }
    }

    /// <summary>
    /// Its only method is private, so it has no public action.
    /// </summary>
    public class EmptyController : Controller
    {
        private string Hidden()
        {
            return "hidden";
        }
    }

    public abstract class SharedController : Controller
    {
    }

    /// <summary>
    /// It inherits Controller only through SharedController, so Controller is not its direct base.
    /// </summary>
    public class DerivedController : SharedController
    {
        public string Index()
        {
            return "derived";
        }
    }

    // Its base type, List<T> over its own T, has no full name.
    public class PageList<T> : List<T>
    {
    }

    /// <summary>
    /// It has a public action but no Controller base.
    /// </summary>
    public class PlainController
    {
        public string Index()
        {
            return "plain";
        }
    }
}

namespace Shop.Controllers.Admin
{
    public class UsersController : Controller
    {
        public string List()
        {
            return "list";
        }
    }
}
