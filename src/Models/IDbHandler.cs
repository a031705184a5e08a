/*
 * Declares the data-access contract for users, items, categories, sales, a stored balance and a
 * Load record, with no logic of its own. Several lookups are overloaded by argument type, so the
 * overload a call picks depends on whether it passes an id, a name or a whole object. Two category
 * methods return MVC SelectListItem collections, which ties this contract to System.Web.Mvc.
 */
using System.Data.Entity;
using System.Collections.Generic;
using Practice1_Web.Models;
using System.Web.Mvc;

namespace Practice1_Web.Models
{
    public interface IDbHandler
    {
        bool Save(user u);

        double GetTodayProfit();

        void SellItem(item i);

        /// <summary>
        /// GetCategorylist returns a List and GetCategoryDropList returns an IEnumerable of the
        /// same SelectListItem type, so only the first can be indexed or added to.
        /// </summary>
        List<SelectListItem> GetCategorylist();

        IEnumerable<SelectListItem> GetCategoryDropList();

        List<Category> GetCatlist();

        bool VerfiyUser(user u);

        bool CheckName(string s);

        user GetUser(user u);

        bool AddItem(item u);

        int GetMaxID();

        List<item> GetList(item i);

        item GetItem(int i);

        List<item> GetItemList();

        List<item> GetBestSoldItems();

        string GetPic(int i);

        bool CheckEmail(string u);

        /// <summary>
        /// GetCat works both ways: an int id gives back a string, and a string name gives back an
        /// int.
        /// </summary>
        string GetCat(int i);

        int GetCat(string name);

        bool UpdateItem(item i);

        bool DeleteItem(item x);

        /// <summary>
        /// This GetItem overload takes an item instead of an int id, and GetItemList likewise has a
        /// form with no arguments and one taking an int category.
        /// </summary>
        item GetItem(item i);

        List<item> GetItemList(int category);

        List<item> SerchByNCPSS(string Name, int Minprice, int Maxprice, int Catag);

        void Savelist(List<item> list, user loginuser);

        bool DeleteSale(int id);

        List<Sale> GetSaleList();

        List<Sale> SearchSale(string Name, int Quantity, string Date);

        Sale GetSale(int i);

        bool UpdateSale(Sale i);

        bool Addcateg(Category u);

        List<user> GetAllUsers();

        user GetAUser(string s);

        bool updateUser(user s);

        bool DeleteUsers(string s);

        List<item> GetSaleOfUser(string i);

        string GetCatName(int i);

        List<Sale> GetPendingOrders();

        void EditSale(Sale s);

        double GetTodaySale();

        double getBalance();

        List<SaleItem> GetMonthSale(int month);

        Load GetCurrentLoad();

        void UpdateLoad(Load load);

        void addBalance(double bal);

        void subtractBalance(double bal);

        List<SaleItem> GetDaySale(int day);
    }
}
