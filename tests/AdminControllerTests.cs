using System.Collections.Generic;
using System.Web.Mvc;
using Practice1_Web.Controllers;
using Practice1_Web.Models;
using Xunit;

namespace Practice1_Web.Tests
{
    public class AdminControllerTests
    {
        public AdminControllerTests()
        {
            TestShop.Reset();
        }

        [Fact]
        public void IndexSendsVisitorsToSignInAndShowsItemsToUsers()
        {
            var visitor = (RedirectToRouteResult)TestShop.Controller<AdminController>(null).Index();
            Assert.Equal("Home", visitor.RouteValues["controller"]);
            Assert.Equal("SignIn", visitor.RouteValues["action"]);

            new DbHandler().AddItem(new item { Name = "Bat", BuyingPrice = 100, Quantity = 2 });
            var page = (ViewResult)TestShop.Controller<AdminController>(new user { UserName = "ali" }).Index();
            Assert.Equal("Bat", Assert.Single((List<item>)page.Model).Name);
        }
    }
}
