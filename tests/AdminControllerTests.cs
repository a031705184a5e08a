/*
 * Checks the admin pages against a freshly reset database seeded with one category and one item,
 * driving controllers built by TestShop and reading results back through new DbHandler instances.
 * Each test starts from the same seed, so the ids and money figures below count from it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Practice1_Web.Controllers;
using Practice1_Web.Models;
using Xunit;

namespace Practice1_Web.Tests
{
    public class AdminControllerTests
    {
        readonly AdminController admin;

        public AdminControllerTests()
        {
            TestShop.Reset();
            var db = new DbHandler();
            db.Addcateg(new Category { Name = "Cricket" });
            // Category 1 is the Cricket row just added, since Reset starts numbering afresh; the
            // Hockey test expects the next category to get 2.
            db.AddItem(new item { Name = "Bat", Category = 1, BuyingPrice = 100, SellingPrice = 150, Quantity = 10 });
            admin = TestShop.Controller<AdminController>(new user { UserName = "ali", Type = "admin" });
        }

        [Fact]
        public void IndexSendsVisitorsToSignInAndShowsItemsToUsers()
        {
            // A null session user stands for a visitor who has not signed in.
            var visitor = (RedirectToRouteResult)TestShop.Controller<AdminController>(null).Index();
            Assert.Equal("Home", visitor.RouteValues["controller"]);
            Assert.Equal("SignIn", visitor.RouteValues["action"]);
            Assert.Equal("Bat", Assert.Single((List<item>)((ViewResult)admin.Index()).Model).Name);
        }

        [Fact]
        public void AddItemStoresTheItemAndPaysForIt()
        {
            admin.AddItem(new item { Name = "Ball", Category = 1, BuyingPrice = 20, Quantity = 5 });
            var db = new DbHandler();
            Assert.Equal(new[] { "Bat", "Ball" }, db.GetItemList(1).Select(i => i.Name));
            // The expected -1100 is minus both purchases: 10 × 100 for the seeded Bat plus 5 × 20
            // for Ball.
            Assert.Equal(-1100, db.getBalance());
        }

        [Fact]
        public void AddCategoryStoresIt()
        {
            admin.AddCategory(new Category { Name = "Hockey" });
            Assert.Equal(2, new DbHandler().GetCat("Hockey"));
        }

        [Fact]
        public void SellItemRecordsTheSaleAndReturnsToTheItemsCategory()
        {
            admin.SellItem(1);
            var result = (RedirectToRouteResult)admin.SellItem(new item { Id = 1, BuyingPrice = 100, SellingPrice = 150, Quantity = 2 });
            // The redirect names the item's category by its name, Cricket, not by its id 1.
            Assert.Equal("Cricket", result.RouteValues["category"]);
            var db = new DbHandler();
            // Trace: stock 10 − 2 sold = 8; price 2 × 150 = 300; profit 2 × (150 − 100) = 100;
            // balance −1000 paid for stock + 300 taken = −700.
            Assert.Equal(8, db.GetItem(1).Quantity);
            var sale = Assert.Single(db.GetSaleList());
            Assert.Equal(300, sale.Price);
            Assert.Equal(100, sale.Profit);
            Assert.Equal(-700, db.getBalance());
        }

        [Fact]
        public void GetMaxIDCountsOnFromTheLastItemOrFromNone()
        {
            // One item exists, so the next id is 2; after Reset no item exists and the count
            // starts at 1.
            Assert.Equal(2, new DbHandler().GetMaxID());
            TestShop.Reset();
            Assert.Equal(1, new DbHandler().GetMaxID());
        }

        [Fact]
        public void EditAnItemSavesItsFields()
        {
            admin.EditAnItem(new item { Id = 1, Name = "Bat II", Price = 160, Quantity = 9, Category = 1 });
            var bat = new DbHandler().GetItem(1);
            Assert.Equal("Bat II", bat.Name);
            Assert.Equal(160, bat.Price);
            Assert.Equal(9, bat.Quantity);
        }

        [Fact]
        public void ItemsOfACategoryListsItsItemsAndNoneForAnUnknownOne()
        {
            Assert.Equal("Bat", Assert.Single((List<item>)((ViewResult)admin.ItemsOfACategory("Cricket")).Model).Name);
            Assert.Empty((List<item>)((ViewResult)admin.ItemsOfACategory("Golf")).Model);
        }
    }
}
