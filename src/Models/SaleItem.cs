using System;

namespace Practice1_Web.Models
{
    /// <summary>
    /// One sale with the name of the item sold, as the month and day statistics list it.
    /// </summary>
    public class SaleItem
    {
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public int Quantity { get; set; }
        public Nullable<double> Price { get; set; }
        public Nullable<double> Profit { get; set; }
    }
}
