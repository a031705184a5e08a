/*
 * An admin-area ASP.NET MVC controller. Most actions first check Session["user"] and send the
 * caller to Home/SignIn when it is null, then read or write through the injected IDbHandler and
 * pass the result to a view, JSON or a redirect. The order actions (Orders, SearchOrder,
 * EditSales, DeleteSale) also require the session user's Type to be non-null and render "Error"
 * otherwise. Write actions end by redirecting to a listing action such as Orders,
 * ItemsOfACategory, Load or AddAnItem. SellItem's GET stores the item's category in the session,
 * and its POST reads that value back, so the POST depends on a prior GET in the same session.
 */
using Practice1_Web.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Practice1_Web.Controllers
{
    public class AdminController : Controller
    {
        /// <summary>
        /// Data gateway supplied through the constructor; every action except AddCategory goes
        /// through it.
        /// </summary>
        private IDbHandler dbHandler;
        /// <summary>
        /// Entity context created with the controller; only AddCategory uses it, and Dispose
        /// releases it.
        /// </summary>
        private NorbedexEntities1 db = new NorbedexEntities1();
        private string[] categories = new[] { "Badminton", "Cricket", "Football", "Hockey", "Swimming", "Table Tanis ", "Badminton", "Cricket", "Football", "Hockey", "Swimming", "Table Tanis " };
        private string[] links = new[] { "Badminton", "Cricket", "Football", "Hockey", "Swimming", "Table Tanis ", "Badminton", "Cricket", "Football", "Hockey", "Swimming", "Table Tanis " };
        
        public AdminController(IDbHandler d) {
            dbHandler = d;

            // Set in the constructor so the category list is in ViewBag before any action runs,
            // for whichever view the action renders.
            ViewBag.category = dbHandler.GetCatlist();

        }
        public ActionResult Index()
        {

            if (Session["user"]==null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            ViewBag.headingTitle = "Best Sales of Weak";
            // Kept in the session rather than ViewBag, so it is still there on later requests.
            Session["listCategory"] = dbHandler.GetCategoryDropList();
            return View(dbHandler.GetBestSoldItems());
        }

        public ActionResult ItemsOfACategory(string category)
        {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            // A fixed list that goes to ViewBag.items whatever category is requested.
            string[]itemNames = new[] {"Batting Gloves", "Batting Kit", "Inners", "Cricket Tapeball", "Cricket Hardball", "Batting Pads", "Gaurd", "Batting Gloves", "Inners", "Batting Kit" , "Inners", "Batting Kit" };
            ViewBag.items = itemNames;
            ViewBag.headingTitle = category;
            // Turns the category name from the query into the id that GetItemList filters by.
            int c = dbHandler.GetCat(category);
            List<item> i = dbHandler.GetItemList(c);


            return View(i);
        }

        public ActionResult AjaxSearch()
        {
            // Stores GetCategorylist here, while Index stores GetCategoryDropList under the same
            // session key, so that key holds whichever was written last.
            Session["listCategory"] = dbHandler.GetCategorylist();
            
            return View();
        }
       
        public ActionResult Categories() {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            ViewBag.headingTitle = "Major Categories";

            return View();
        }

        public ActionResult Messages() {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            ViewBag.headingTitle = "Message";

            return View();
        }

        public ActionResult Orders()
        {
            try
            {
                // Casting a null session value gives null without throwing, so the null test below
                // still decides the redirect.
                user user = (user)Session["user"];
                if (Session["user"] == null)
                {
                    return RedirectToAction("SignIn", "Home");
                }
                if (user.Type == null)
                {
                    return View("Error");
                }

                return View(dbHandler.GetPendingOrders());
            }
            catch (Exception ex)
            {
                // Any failure while loading orders puts its stack trace in ViewBag.ErrorCode and
                // shows the shared Error view.
                ViewBag.ErrorCode = ex.StackTrace;
                return View("Error");
            }
        }

        public ActionResult SearchOrder(string name, string quantity, string date) {

            user user = (user)Session["user"];
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            if (user.Type == null)
            {
                return View("Error");
            }
            // Quantity is -1 when the value is missing, the literal text "null" or "-1". Otherwise
            // it is parsed, and TryParse leaves 0 when parsing fails: "5" gives 5, "abc" gives 0.
            int Quantity = -1;
            if (quantity == null || quantity.Equals("null") || quantity.Equals("-1"))
            {
                Quantity = -1;
            }
            else
            {
                int.TryParse(quantity, out Quantity);
            }
            // Missing or literal "null" names become an empty string before they reach SearchSale.
            if (name == null || name.Equals("null"))
            {
                name = "";
            }
            if (date == null || date.Equals("null"))
            {
                // Missing or literal "null" dates are replaced by this fixed date string before
                // the search.
                date = "12/12/3333";
            }

            List<Sale> sales = new List<Sale>();
            try
            {
                sales = dbHandler.SearchSale(name, Quantity, date);
            }
            catch (Exception ex) {
                ViewBag.ErrorCode = ex.StackTrace;
                return View("Error");
            }

            // Each result is rebuilt with only UserId, Id, DeliveryStatus, Date and Quntity, so
            // the JSON carries just these fields and other properties keep their defaults.
            List<Sale> list = new List<Sale>();
            Sale s;
            foreach (Sale sale in sales) {
                s = new Sale();                
                s.UserId = sale.UserId;
                s.Id = sale.Id;
                s.DeliveryStatus = sale.DeliveryStatus;
                s.Date = sale.Date;
                s.Quntity = sale.Quntity;

                list.Add(s);
            }

            // AllowGet is needed because MVC refuses to return JSON to a GET request without it.
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        public ActionResult EditSale(int id) {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            Sale sale = dbHandler.GetSale(id);
            return View(sale);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EditSales(Sale s) {

            try
            {
                user user = (user)Session["user"];
                if (Session["user"] == null)
                {
                    return RedirectToAction("SignIn", "Home");
                }
                if (user.Type == null)
                {
                    return View("Error");
                }
                // Any status other than exactly "Not Del" is stored as "Del". A null status makes
                // Equals throw, and the catch below turns that into the Error view.
                if(!s.DeliveryStatus.Equals("Not Del"))
                s.DeliveryStatus = "Del";

                // The sale is saved before the redirect, so the reloaded Orders list shows the
                // edit.
                dbHandler.EditSale(s);
                return RedirectToAction("Orders");
            }
            catch (Exception ex)
            {
                ViewBag.ErrorCode = ex.StackTrace;
                return View("Error");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult DeleteSale(int id)
        {
            try
            {
                user user = (user)Session["user"];
                if (Session["user"] == null)
                {
                    return RedirectToAction("SignIn", "Home");
                }
                if (user.Type == null)
                {
                    return View("Error");
                }
                // Deletes by id only. Any exception from the handler takes the Error branch
                // instead of the redirect.
                dbHandler.DeleteSale(id);
                return RedirectToAction("Orders");
            }
            catch (Exception ex)
            {
                ViewBag.ErrorCode = ex.StackTrace;
                return View("Error");

            }
        }

        [HttpPost]
        public ActionResult EditAnItem(item i) {



            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            ViewBag.headingTitle = "Edit An Item";


            // A failed update is caught and only changes ViewBag.updated. The redirect below
            // happens either way.
            try
            {
                dbHandler.UpdateItem(i);
                ViewBag.updated = "true";
            }
            catch (Exception ex) {
                ViewBag.updated = "false";
            }

            // Goes back to the edited item's category listing: i.Category is converted to an int
            // id, then GetCatName turns it into the name that ItemsOfACategory expects.
            return RedirectToAction("ItemsOfACategory", new { category = dbHandler.GetCatName(Convert.ToInt32(i.Category)) });
        }

        public ActionResult AddAnItem() {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            ViewBag.headingTitle = "Add Item";
            return View();
        }

        public ActionResult GetTodayProfit() {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            // Today's profit, today's sales and the balance each come from a separate handler call
            // and go to the view through ViewBag.
            double profit = dbHandler.GetTodayProfit();
            ViewBag.profit = profit;

            double sale = dbHandler.GetTodaySale();
            ViewBag.sale = sale;

            double balance = dbHandler.getBalance();
            ViewBag.Balance = balance;

            return View();
        }
        public ActionResult Statistics() {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            return View();        
        }
        public ActionResult GetMonthsSale() {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            // Convert.ToInt32 gives 0 when the month parameter is absent and throws
            // FormatException for non-numeric text.
            int month = Convert.ToInt32(Request["month"]);
            List<SaleItem> si = dbHandler.GetMonthSale(month);
            return View(si);
        }
        public ActionResult GetDaysSale() {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            int days = Convert.ToInt32(Request["day"]);
            List<SaleItem> sa = dbHandler.GetDaySale(days);
            // Day results are rendered with the GetMonthsSale view, so both queries share one
            // layout for their SaleItem list.
            return View("GetMonthsSale", sa);
        }
        public ActionResult GetTodayStatistics()
        {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            // Same profit and sales figures as GetTodayProfit, without the balance.
            double profit = dbHandler.GetTodayProfit();
            ViewBag.profit = profit;

            ViewBag.sale = dbHandler.GetTodaySale();
            return View();
        }

        public ActionResult Load() { 
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            Load load = dbHandler.GetCurrentLoad();

            return View(load);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddLoad(Load load) {
            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            // After the update the browser is sent back to Load, which reads the current load
            // again.
            dbHandler.UpdateLoad(load);
            return RedirectToAction("Load");
        }
     
        [HttpPost]
        public ActionResult AddItem(item i) {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            // After adding, the empty AddAnItem form is shown again.
            dbHandler.AddItem(i);
            return RedirectToAction("AddAnItem");


        }

        public ActionResult AddNewCategory() {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult AddCategory(Category cat) {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            // Bypasses IDbHandler: the category is added to the context and committed by
            // SaveChanges.
            db.Categories.Add(cat);

            db.SaveChanges();
            return RedirectToAction("AddNewCategory");
        }

        public ActionResult SellItem(int id) {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }

            item i = dbHandler.GetItem(id);
            // Remembered so the POST overload can find the category listing to return to after the
            // sale.
            Session["Category"] = i.Category;
            return View(i);
        }

        [HttpPost]
        public ActionResult SellItem(item i) {

            if (Session["user"] == null)
            {
                return RedirectToAction("SignIn", "Home");
            }
            // Records the sale first, then works out where to redirect.
            dbHandler.SellItem(i);

            // Convert.ToInt32 turns a missing session value into 0, and that 0 is then looked up
            // as a category id.
            int id = Convert.ToInt32(Session["Category"]);
            string name = dbHandler.GetCatName(id);
            return RedirectToAction("ItemsOfACategory", new { category = name });
        }

        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose (disposing true) releases the entity context; the base
            // controller is disposed in both cases.
            if (disposing)
            {
                db.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
