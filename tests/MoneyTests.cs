/*
 * Checks the profit, sales, statistics and load pages against one seeded purchase and sale: 10
 * items bought at 100 each and 2 sold at 150, entered straight through DbHandler. The pages run on
 * an admin controller whose request values the tests set.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Practice1_Web.Controllers;
using Practice1_Web.Models;
using Xunit;

namespace Practice1_Web.Tests
{
    public class MoneyTests
    {
        readonly AdminController admin;

        public MoneyTests()
        {
            TestShop.Reset();
            var db = new DbHandler();
            db.AddItem(new item { Name = "Bat", BuyingPrice = 100, Quantity = 10 });
            db.SellItem(new item { Id = 1, BuyingPrice = 100, SellingPrice = 150, Quantity = 2 });
            admin = TestShop.Controller<AdminController>(new user { UserName = "ali", Type = "admin" });
        }

        [Fact]
        public void TodaysProfitSaleAndBalance()
        {
            admin.GetTodayProfit();
            // Profit 2 × (150 − 100) = 100, sale 2 × 150 = 300, balance −1000 + 300 = −700; the
            // ViewBag holds doubles, so the expected values are doubles too.
            Assert.Equal(100.0, admin.ViewBag.profit);
            Assert.Equal(300.0, admin.ViewBag.sale);
            Assert.Equal(-700.0, admin.ViewBag.Balance);
            admin.GetTodayStatistics();
            Assert.Equal(100.0, admin.ViewBag.profit);
            Assert.Equal(300.0, admin.ViewBag.sale);
        }

        [Fact]
        public void MoneyPagesSendVisitorsToSignIn()
        {
            var visitor = TestShop.Controller<AdminController>(null);
            // Every money page, the POST AddLoad included, is expected to send a visitor to
            // SignIn.
            foreach (var page in new Func<ActionResult>[] { visitor.GetTodayProfit, visitor.GetTodayStatistics, visitor.Statistics,
                visitor.GetMonthsSale, visitor.GetDaysSale, visitor.Load, () => visitor.AddLoad(new Load { Ufone = 5 }) })
            {
                Assert.Equal("SignIn", ((RedirectToRouteResult)page()).RouteValues["action"]);
            }
        }

        [Fact]
        public void MonthAndDaySalesListTheSalesOfThatMonthOrDay()
        {
            // The cast exposes Values, which the controller's Request indexer reads, so a key set
            // here acts as a request value.
            var request = (TestShop.Request)admin.Request;
            request.Values["month"] = DateTime.Today.Month.ToString();
            var sale = Assert.Single((List<SaleItem>)((ViewResult)admin.GetMonthsSale()).Model);
            Assert.Equal("Bat", sale.Name);
            Assert.Equal(2, sale.Quantity);
            Assert.Equal(300, sale.Price);
            Assert.Equal(100, sale.Profit);
            // Next month, wrapping 12 to 1: month 5 gives 6, month 12 gives 1.
            request.Values["month"] = (DateTime.Today.Month % 12 + 1).ToString();
            Assert.Empty((List<SaleItem>)((ViewResult)admin.GetMonthsSale()).Model);

            request.Values["day"] = DateTime.Today.Day.ToString();
            Assert.Single((List<SaleItem>)((ViewResult)admin.GetDaysSale()).Model);
            // A different day valid in any month: 28 gives 1, 31 gives 4, any d below 28 gives d +
            // 1. Month is still next month here, so the day lookup is expected to ignore it.
            request.Values["day"] = (DateTime.Today.Day % 28 + 1).ToString();
            Assert.Empty((List<SaleItem>)((ViewResult)admin.GetDaysSale()).Model);
        }

        [Fact]
        public void AddLoadAddsToTheStoredLoadAndPaysForIt()
        {
            admin.AddLoad(new Load { Ufone = 100, Jazz = 50 });
            var db = new DbHandler();
            var load = db.GetCurrentLoad();
            Assert.Equal(100, load.Ufone);
            Assert.Equal(50, load.Jazz);
            Assert.Equal(0, load.Warid);
            // −700 from the seed minus 100 + 50 for the load gives −850; the load field not given
            // stays 0.
            Assert.Equal(-850, db.getBalance());
        }
    }
}
