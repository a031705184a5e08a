/*
 * Checks sign-in against a reset database holding one stored user with a known password, on
 * HomeController instances that start with no signed-in user.
 */
using System.Web.Mvc;
using Practice1_Web.Controllers;
using Practice1_Web.Models;
using Xunit;

namespace Practice1_Web.Tests
{
    public class HomeControllerTests
    {
        public HomeControllerTests()
        {
            TestShop.Reset();
            new DbHandler().Save(new user { UserName = "ali", Password = "secret", Type = "admin" });
        }

        [Fact]
        public void RightPasswordSignsInAndGoesToAdminIndex()
        {
            var home = TestShop.Controller<HomeController>(null);
            var result = (RedirectToRouteResult)home.SignIn(new user { UserName = "ali", Password = "secret" });
            Assert.Equal("Admin", result.RouteValues["controller"]);
            Assert.Equal("Index", result.RouteValues["action"]);
            // The signed-in user is read back from the test session, which the controller wrote.
            Assert.Equal("ali", ((user)home.Session["user"]).UserName);
        }

        [Fact]
        public void WrongPasswordShowsTheFormAgain()
        {
            var home = TestShop.Controller<HomeController>(null);
            var result = home.SignIn(new user { UserName = "ali", Password = "guess" });
            Assert.IsType<ViewResult>(result);
            Assert.NotNull(home.ViewBag.message);
            // A failed sign-in leaves the session key unset, which the test Hashtable reports as
            // null.
            Assert.Null(home.Session["user"]);
        }
    }
}
