/*
 * Signs users in: GET shows the form; POST asks the IDbHandler for a user matching the posted one,
 * stores a match in Session["user"] and redirects to Admin/Index, or else redisplays the form with
 * an error message.
 */
using Practice1_Web.Models;
using System.Web.Mvc;

namespace Practice1_Web.Controllers
{
    public class HomeController : Controller
    {
        private IDbHandler dbHandler;

        public HomeController(IDbHandler d)
        {
            dbHandler = d;
        }

        public ActionResult SignIn()
        {
            ViewBag.headingTitle = "Sign In";
            return View();
        }

        [HttpPost]
        public ActionResult SignIn(user u)
        {
            user user = dbHandler.GetUser(u);
            if (user == null)
            {
                ViewBag.headingTitle = "Sign In";
                ViewBag.message = "Wrong user name or password.";
                return View();
            }
            Session["user"] = user;
            return RedirectToAction("Index", "Admin");
        }
    }
}
