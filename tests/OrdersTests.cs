/*
 * Checks order handling on a reset database with an admin user, a user without a Type, one item of
 * 10 in stock and one order by each user: 2 by the admin, which becomes sale 1, and 3 by the
 * other, sale 2. Most tests read sale ids back through the Ids helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Practice1_Web.Controllers;
using Practice1_Web.Models;
using Xunit;

namespace Practice1_Web.Tests
{
    public class OrdersTests
    {
        readonly AdminController admin;

        public OrdersTests()
        {
            TestShop.Reset();
            var db = new DbHandler();
            db.Save(new user { UserName = "ali", Type = "admin" });
            db.Save(new user { UserName = "sara" });
            db.AddItem(new item { Name = "Bat", BuyingPrice = 100, Quantity = 10 });
            db.Savelist(new List<item> { new item { Id = 1, Quantity = 2 } }, db.GetAUser("ali"));
            db.Savelist(new List<item> { new item { Id = 1, Quantity = 3 } }, db.GetAUser("sara"));
            admin = TestShop.Controller<AdminController>(db.GetAUser("ali"));
        }

        static int[] Ids(object sales)
        {
            return ((IEnumerable<Sale>)sales).Select(s => s.Id).ToArray();
        }

        object Search(string name, string quantity, string date)
        {
            return ((JsonResult)admin.SearchOrder(name, quantity, date)).Data;
        }

        [Fact]
        public void OrdersListsPendingSalesToUsersWithAType()
        {
            Assert.Equal(new[] { 1, 2 }, Ids(((ViewResult)admin.Orders()).Model));
            var untyped = TestShop.Controller<AdminController>(new user { UserName = "sara" });
            // A user with no Type is expected to get the Error view, not the orders.
            Assert.Equal("Error", ((ViewResult)untyped.Orders()).ViewName);
        }

        [Fact]
        public void EditSalesMarksTheOrderDelivered()
        {
            admin.EditSales(new Sale { Id = 1, DeliveryStatus = "Del" });
            Assert.Equal("Del", new DbHandler().GetSale(1).DeliveryStatus);
            // Once sale 1 is marked Del, only sale 2 stays pending.
            Assert.Equal(new[] { 2 }, Ids(new DbHandler().GetPendingOrders()));
        }

        [Fact]
        public void DeleteSaleRemovesTheOrder()
        {
            admin.DeleteSale(1);
            Assert.Equal(new[] { 2 }, Ids(new DbHandler().GetSaleList()));
        }

        [Fact]
        public void ChangesTakeOnlyPostsWithTheAntiForgeryToken()
        {
            foreach (var change in new[] { "DeleteSale", "EditSales", "AddCategory", "AddLoad" })
            {
                var action = typeof(AdminController).GetMethod(change);
                // Both attributes must sit on the action itself, since IsDefined is told not to
                // look at inherited ones.
                Assert.True(action.IsDefined(typeof(HttpPostAttribute), false) && action.IsDefined(typeof(ValidateAntiForgeryTokenAttribute), false), change);
            }
        }

        [Fact]
        public void SearchOrderFindsByNameQuantityAndDate()
        {
            // Name alone, name with quantity and quantity alone each pick one order.
            Assert.Equal(new[] { 1 }, Ids(Search("ali", null, null)));
            Assert.Equal(new[] { 2 }, Ids(Search("sara", "3", null)));
            Assert.Equal(new[] { 2 }, Ids(Search(null, "3", null)));
            // Today's date finds nothing while tomorrow's finds both of today's orders, so the
            // date is expected to bound orders placed before it.
            Assert.Empty(Ids(Search(null, null, DateTime.Today.ToString("yyyy-MM-dd"))));
            // The text "null" for name or quantity is expected to act as no filter.
            Assert.Equal(new[] { 1, 2 }, Ids(Search("null", "null", DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"))));
            Assert.Equal(new[] { 1, 2 }, Ids(Search(null, null, null)));
            Assert.Equal("SignIn", ((RedirectToRouteResult)TestShop.Controller<AdminController>(null).SearchOrder(null, null, null)).RouteValues["action"]);
            // Visitors are redirected to SignIn, and users without a Type get the Error view.
            Assert.Equal("Error", ((ViewResult)TestShop.Controller<AdminController>(new user { UserName = "sara" }).SearchOrder(null, null, null)).ViewName);
        }

        [Fact]
        public void DeleteUsersRemovesTheUserAndTheirOrders()
        {
            var db = new DbHandler();
            Assert.True(db.DeleteUsers("sara"));
            Assert.Null(db.GetAUser("sara"));
            // Removing the untyped user also removes its order, sale 2.
            Assert.Equal(new[] { 1 }, Ids(db.GetSaleList()));
        }

        [Fact]
        public void GetSaleOfUserListsEachSaleWithItsQuantity()
        {
            var db = new DbHandler();
            db.Savelist(new List<item> { new item { Id = 1, Quantity = 4 } }, db.GetAUser("ali"));
            // The admin's orders list in order with quantities 2 and 4, and stock falls to 10 − 2
            // − 3 − 4 = 1.
            Assert.Equal(new[] { 2, 4 }, db.GetSaleOfUser("ali").Select(i => i.Quantity));
            Assert.Equal(1, db.GetItem(1).Quantity);
        }
    }
}
