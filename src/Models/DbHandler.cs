/*
 * Wraps one Entity Framework context and exposes the data operations for users, categories, items,
 * sales, a single money-balance row and a single load row. Because every method shares the same
 * context, an entity fetched by one method stays tracked and can be changed and saved by another.
 * For example, Savelist and SellItem fetch an item through GetItem, lower its Quantity and hand it
 * to UpdateItem, which saves it; they then add a Sale and save again. The balance is the first
 * Moneys row: AddItem subtracts purchase cost, SellItem adds sale price, and UpdateLoad subtracts
 * each top-up through subtractBalance. Sale status is a plain string: queries for open orders
 * filter on "Not Del", EditSale can only set "Del", and SellItem writes "Soled".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Practice1_Web.Models
{
    public class DbHandler : IDbHandler
    {
        /// <summary>
        /// One context lives as long as the handler, so changes pending from any call are committed
        /// by the next SaveChanges in any other method.
        /// </summary>
        private NorbedexEntities1 db = new NorbedexEntities1();

        public bool Save(user u)
        {
            // Add only marks the user for insertion; nothing reaches the database until
            // SaveChanges runs.
            var added = db.users.Add(u);
            if (added != null)
            {
                db.SaveChanges();
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Value holds the category Id as text, so a posted selection must be parsed back to an int
        /// before it can be matched against Category ids.
        /// </summary>
        public List<SelectListItem> GetCategorylist()
        {
            List<Category> li = db.Categories.ToList();
            List<SelectListItem> li2 = new List<SelectListItem>();
            foreach (var item in li)
            {
                li2.Add(new SelectListItem
                {
                    Text=item.Name,
                    Value=item.Id.ToString()
                });
            }
            return li2;
        }
        public IEnumerable<SelectListItem> GetCategoryDropList()
        {
            List<Category> li = db.Categories.ToList();
            List<SelectListItem> li2 = new List<SelectListItem>();
            foreach (var item in li)
            {
                li2.Add(new SelectListItem
                {
                    Text = item.Name,
                    Value = item.Id.ToString()
                });
            }
            return li2;
        }

        /// <summary>
        /// First throws when no category name matches exactly; the catch turns that, or any other
        /// exception, into -1.
        /// </summary>
        public int GetCat(string name)
        {
            try
            {
                Category c = db.Categories.First(x => x.Name.Equals(name));
                return c.Id;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public List<Category> GetCatlist() {
            return db.Categories.ToList();
        }


        /// <summary>
        /// True only when a stored user has both the same UserName and the same Password, compared
        /// by plain equality in the query.
        /// </summary>
        public bool VerfiyUser(user u)
        {
            user user = null;
            user = GetUser(u);
            if (user != null)
            {
                return true;
            }
            return false;
        }
        public user GetUser(user u)
        {
            user user;
            user = db.users.FirstOrDefault(x => x.UserName == u.UserName && x.Password == u.Password);

            return user;
        }


        /// <summary>
        /// Adds the item and charges its purchase cost to the first Moneys row in one save. For
        /// example, BuyingPrice 12.5 and Quantity 4 lower the balance by 50. The method returns
        /// true whenever it completes, and First throws if Moneys is empty.
        /// </summary>
        public bool AddItem(item u)
        {
            db.items.Add(u);
            double cost = (double)u.BuyingPrice * u.Quantity;
            var balance = db.Moneys.First();
            balance.balance -= cost;
            db.SaveChanges();
            db.SaveChanges();
            return true;
        }
        public bool CheckName(string u)
        {
            user user;
            user = db.users.FirstOrDefault(x => x.UserName == u);

            if (user != null)
            {
                return true;
            }
            return false;
        }


        public int GetMaxID()
        {
            int id = 0;
            // The cast to int? makes Max return null on an empty table instead of throwing, so an
            // empty table yields 1, and a highest Id of 7 yields 8.
            id = db.items.Max(p => (int?)p.Id) ?? 0;
            return id + 1;
        }


        public List<item> GetList(item i)
        {
            // The conditions are joined by OR, so an item sharing only the category with i is
            // still returned.
            return db.items.Where(u => i.Id == u.Id || i.Name == u.Name || i.Category == u.Category).Select(x => x).ToList();
        }


        public List<item> GetItemList()
        {
            return db.items.ToList();

        }


        public List<item> GetBestSoldItems()
        {
            return db.items.Where(x => x.Name.Equals(x.Name)).ToList();

        }

        public List<item> GetItemList(int category)
        {
            return db.items.Where(x => x.Category == category).ToList();

        }



        public string GetPic(int i)
        {
            item im = db.items.FirstOrDefault(c => c.Id == i);
            return im?.Pic;
        }
        /// <summary>
        /// Returns the item's category id as text, not its name; GetCatName turns such an id into a
        /// name. Both return null when nothing matches.
        /// </summary>
        public string GetCat(int i)
        {
            item im = db.items.FirstOrDefault(c => c.Id == i);
            if (im != null)
            {
                return im.Category.ToString();
            }
            return null;
        }
        public string GetCatName(int i)
        {
            Category c = db.Categories.FirstOrDefault(x => x.Id == i);
            if (c != null)
            {
                return c.Name;
            }
            return null;
        }

        /// <summary>
        /// Copies Name, Pic, Price, Quantity, Discription_ and Category onto the stored row;
        /// BuyingPrice and SellingPrice are never changed here. When i is the tracked entity
        /// itself, as Savelist and SellItem pass it, the lookup returns that same object, and the
        /// call simply saves the quantity already changed.
        /// </summary>
        public bool UpdateItem(item i)
        {
            item Oitem = null;
            Oitem = db.items.FirstOrDefault(x => x.Id == i.Id);
            if (i != null && Oitem != null)
            {

                Oitem.Name = i.Name;
                Oitem.Pic = i.Pic;
                Oitem.Price = i.Price;
                Oitem.Quantity = i.Quantity;
                Oitem.Discription_ = i.Discription_;
                Oitem.Category = i.Category;
                db.SaveChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a change to "Del" is applied; any other status leaves the stored sale as it was,
        /// though SaveChanges still commits whatever else is pending. First throws if no sale has
        /// this Id.
        /// </summary>
        public void EditSale(Sale s)
        {
            if (s != null)
            {
                Sale stored = db.Sales.First(x => x.Id == s.Id);
                if (s.DeliveryStatus.Equals("Del"))
                {
                    stored.DeliveryStatus = "Del";
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Sales that point at the item are removed first, so the sales and the item are deleted
        /// together in one SaveChanges.
        /// </summary>
        public bool DeleteItem(item x)
        {
            item Oitem = null;
            Oitem = db.items.FirstOrDefault(u => x.Id == u.Id);
            if (Oitem != null)
            {
                var sales = db.Sales.Where(o => o.ItemId == x.Id);
                foreach (var s in sales)
                {
                    db.Sales.Remove(s);
                }
                db.items.Remove(Oitem);
                db.SaveChanges();
                return true;
            }
            return false;
        }

        public item GetItem(item i)
        {
            item Oitem = null;
            Oitem = db.items.FirstOrDefault(u => i.Id == u.Id);
            return Oitem;
        }
        public item GetItem(int i)
        {
            item Oitem = null;
            Oitem = db.items.FirstOrDefault(u => i == u.Id);
            return Oitem;
        }


        /// <summary>
        /// An empty Name and a Catag of 0 each mean "no filter" for that field. Names must match
        /// exactly. Both price bounds are exclusive: with Minprice 100 and Maxprice 500, items
        /// priced exactly 100 or 500 are left out.
        /// </summary>
        public List<item> SerchByNCPSS(string Name, int Minprice, int Maxprice, int Catag)
        {
            if (Name == "" && Catag == 0)
            {
                return db.items.Where(u => u.Price < Maxprice && u.Price > Minprice).ToList();
            }
            //Filter only name
            else if (Catag == 0)
            {

                return db.items.Where(u => Name == u.Name && u.Price < Maxprice && u.Price > Minprice).ToList();
            }
            //Filter only Category
            else if (Name == "")
            {
                return db.items.Where(u => u.Category == Catag && u.Price < Maxprice && u.Price > Minprice).ToList();
            }
            //Filter all
            else
            {
                return db.items.Where(u => Name == u.Name && Catag == u.Category && u.Price < Maxprice && u.Price > Minprice).ToList();
            }



        }

        /// <summary>
        /// An empty Name and a Quantity of -1 mean the field is unused. Only sales still marked
        /// "Not Del" come back. Date is parsed only in the branches that filter on it, keeping
        /// sales strictly earlier than that date; DateTime.Parse throws on text it cannot read.
        /// </summary>
        public List<Sale> SearchSale(string Name, int Quantity, string Date)
        {
            DateTime date;
            // Resolved once, before the branches; it is 0 when no user has that name.
            int userId = UserIdOf(Name);
            if (Name == "" && Quantity == -1)
            {
                date = DateTime.Parse(Date);
                var sale = db.Sales.Where(x => x.Date < date && x.DeliveryStatus.Equals("Not Del"));
                return sale.ToList();

            }
            //Filter only name and qunatity
            if (Name != "" && Quantity != -1)
            {
                var sale = db.Sales.Where(x => x.UserId == userId && x.Quntity == Quantity && x.DeliveryStatus.Equals("Not Del"));
                return sale.ToList();
            }
            //Filter only Name
            if (Name != "")
            {
                date = DateTime.Parse(Date);
                var sale = db.Sales.Where(x => x.UserId == userId && x.Date < date && x.DeliveryStatus.Equals("Not Del"));
                return sale.ToList();
            }
            //Filter only Qunatity
            if (Quantity != -1)
            {
                var sale = db.Sales.Where(x => x.Quntity == Quantity && x.DeliveryStatus.Equals("Not Del"));
                return sale.ToList();
            }
            //Show All pending orders
            else
            {
                var sale = db.Sales.Where(x => x.DeliveryStatus.Equals("Not Del")).Select(x => x);
                return sale.ToList();
            }
        }


        /// <summary>
        /// Each list entry's Quantity is the amount ordered, not the stock. Every Id must exist, or
        /// GetItem returns null and the decrement throws. Stock is saved per item inside
        /// UpdateItem, while the new sales are saved together at the end. These sales carry no
        /// Price or Profit, so GetTodaySale and GetTodayProfit count them as nothing. A null
        /// loginuser leaves UserId null.
        /// </summary>
        public void Savelist(List<item> list, user loginuser)
        {
            foreach (item i in list)
            {
                Sale s = new Sale();
                s.Date = DateTime.Today;
                s.ItemId = i.Id;
                s.Quntity = i.Quantity;
                s.DeliveryStatus = "Not Del";
                s.UserId = loginuser?.Id;

                item actualItem = GetItem(i);
                actualItem.Quantity=actualItem.Quantity-i.Quantity; 
                UpdateItem(actualItem);

                db.Sales.Add(s);
            }
            db.SaveChanges();
        }

        public double GetTodayProfit()
        {
            // Exact equality with DateTime.Today works because Savelist and SellItem store Today,
            // which is midnight, as the sale date.
            var sales = db.Sales.Where(x => x.Date == DateTime.Today);
            double cal = 0;
            // Sales with a null Profit are skipped. For example, profits of 30 and null sum to 30.
            foreach (var item in sales)
            {
                if (item.Profit != null)
                {
                    cal = cal + (double)item.Profit;
                }
            }
            return cal;
        }
        public double GetTodaySale()
        {
            var sales = db.Sales.Where(x => x.Date == DateTime.Today);
            double today_sale = 0;
            foreach (var item in sales)
            {
                if (item.Price != null)
                {
                    today_sale = today_sale + (double)item.Price;
                }
            }
            return today_sale;
        }

        public double getBalance()
        {
            double bal = db.Moneys.First().balance;
            return bal;
        }


        /// <summary>
        /// For example, 3 units with SellingPrice 20 and BuyingPrice 15 give Price 60 and Profit 60
        /// − 45 = 15. The balance rises by 60 and stock falls by 3. The stock change is already
        /// saved by UpdateItem before the sale is added and the balance is saved.
        /// </summary>
        public void SellItem(item i)
        {
            Sale s = new Sale();
            s.Date = DateTime.Today;
            s.ItemId = i.Id;
            s.Quntity = i.Quantity;
            s.DeliveryStatus = "Soled";
            s.Price = s.Quntity * i.SellingPrice;
            s.Profit = s.Price - (s.Quntity * i.BuyingPrice);
            item actualItem = GetItem(i);
            actualItem.Quantity -= s.Quntity;
            UpdateItem(actualItem);
            db.Sales.Add(s);
            var money = db.Moneys.First();
            money.balance += (double)s.Price;
            db.SaveChanges();
        }

        /// <summary>
        /// Removes only the sale record; neither the balance nor item stock is adjusted back.
        /// </summary>
        public bool DeleteSale(int id)
        {
            var sale = GetSale(id);
            if (sale == null)
            {
                return false;
            }
            db.Sales.Remove(sale);
            db.SaveChanges();
            return true;
        }



        public List<Sale> GetSaleList()
        {
            return db.Sales.ToList();
        }

        public List<Sale> GetPendingOrders()
        {
            return db.Sales.Where(x => x.DeliveryStatus.Equals("Not Del")).ToList();
        }

        public Sale GetSale(int i)
        {
            return db.Sales.FirstOrDefault(x => x.Id == i);
        }

        public bool UpdateSale(Sale i)
        {
            var sale = db.Sales.FirstOrDefault(x => x.Id == i.Id);
            if (sale != null)
            {
                sale.DeliveryStatus = i.DeliveryStatus;
                db.SaveChanges();
                return true;
            }
            return false;
        }

        public bool Addcateg(Category u)
        {
            if (db.Categories.Add(u) != null) { db.SaveChanges(); return true; }
            return false;
        }

        public List<user> GetAllUsers()
        {
            return db.users.ToList();
        }

        public user GetAUser(string s)
        {
            return db.users.FirstOrDefault(x => x.UserName == s);

        }

        /// <summary>
        /// The user is located by UserName, so UserName itself cannot be changed here. Every other
        /// listed field is overwritten with the incoming value, null included.
        /// </summary>
        public bool updateUser(user s)
        {
            user stored = db.users.FirstOrDefault(x => x.UserName == s.UserName);
            if (stored != null)
            {
                stored.Password = s.Password;
                stored.Type = s.Type;
                stored.FullName = s.FullName;
                stored.MobileNo = s.MobileNo;
                stored.Email = s.Email;
                db.SaveChanges();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The user's sales are removed before the user, and both removals are committed in one
        /// save.
        /// </summary>
        public bool DeleteUsers(string s)
        {
            user stored = db.users.FirstOrDefault(x => x.UserName.Equals(s));
            if (stored != null)
            {
                var sales = db.Sales.Where(x => x.UserId == stored.Id);
                foreach (var item in sales)
                {
                    db.Sales.Remove(item);
                }
                db.users.Remove(stored);
                db.SaveChanges();
                return true;

            }
            return false;
        }

        /// <summary>
        /// Returns one item per sale, so two sales of the same item give two entries. AsNoTracking
        /// lets Quantity be replaced with the sold amount without touching stored stock when the
        /// shared context later saves.
        /// </summary>
        public List<item> GetSaleOfUser(string username)
        {
            int userId = UserIdOf(username);
            var sales = db.Sales.Where(x => x.UserId == userId).ToList();
            List<item> items = new List<item>();
            foreach (var sale in sales)
            {
                item i = db.items.AsNoTracking().FirstOrDefault(x => x.Id == sale.ItemId);
                i.Quantity=sale.Quntity;
                items.Add(i);
            }
            return items;
        }

        private int UserIdOf(string userName)
        {
            // Selecting the int Id before FirstOrDefault gives 0 when no user has that name.
            return db.users.Where(x => x.UserName == userName).Select(x => x.Id).FirstOrDefault();
        }

        public bool CheckEmail(string u)
        {
            user user = null;
            user = db.users.FirstOrDefault(x => x.Email == u);
            if (user != null)
            {
                return true;
            }
            return false;
        }

        public Load GetCurrentLoad()
        {
            Load l = db.Loads.FirstOrDefault();
            return l;
        }
        /// <summary>
        /// Each non-null carrier amount is added to the stored load and charged to the balance. For
        /// example, Ufone 100 and Jazz 50 lower the balance by 150. Each subtractBalance call saves
        /// on the shared context, so the load increases are committed together with the first
        /// charge.
        /// </summary>
        public void UpdateLoad(Load load)
        {
            Load current = db.Loads.First();
            if (load.Ufone != null)
            {
                current.Ufone = current.Ufone + load.Ufone;
                subtractBalance((double)load.Ufone);
            }
            if (load.Jazz != null)
            {
                current.Jazz = current.Jazz + load.Jazz;
                subtractBalance((double)load.Jazz);

            }
            if (load.Warid != null)
            {
                current.Warid = current.Warid + load.Warid;
                subtractBalance((double)load.Warid);

            }
            if (load.Zong != null)
            {
                current.Zong = current.Zong + load.Zong;
                subtractBalance((double)load.Zong);

            }
            if (load.Telenor != null)
            {
                current.Telenor = current.Telenor + load.Telenor;
                subtractBalance((double)load.Telenor);
            }
            db.SaveChanges();
        }

        public List<SaleItem> GetMonthSale(int month)
        {
            // Matches the month number across all years, so 3 gathers every March sale.
            return ToSaleItems(db.Sales.Where(x => x.Date.Month == month).ToList());
        }

        public List<SaleItem> GetDaySale(int day)
        {
            // Matches day of month across all months and years, so 5 gathers the fifth of every
            // month.
            return ToSaleItems(db.Sales.Where(x => x.Date.Day == day).ToList());
        }

        private List<SaleItem> ToSaleItems(List<Sale> sales)
        {
            // Runs after the sales are already in memory, so GetItem issues one query per sale. A
            // sale whose item no longer exists makes the Name access throw.
            return sales.Select(s => new SaleItem { Name = GetItem(s.ItemId).Name, Date = s.Date, Quantity = s.Quntity, Price = s.Price, Profit = s.Profit }).ToList();
        }

        /// <summary>
        /// getBalance and First read the same tracked row, so the sum is written back onto it and
        /// saved immediately. subtractBalance does the same with a difference.
        /// </summary>
        public void addBalance(double bal)
        {
            double BalanceNow = getBalance();
            BalanceNow = BalanceNow + bal;
            var money = db.Moneys.First();
            money.balance = BalanceNow;
            db.SaveChanges();
        }

        public void subtractBalance(double bal)
        {
            double BalanceNow = getBalance();
            BalanceNow = BalanceNow - bal;
            var money = db.Moneys.First();
            money.balance = BalanceNow;
            db.SaveChanges();
        }

    }
}
