/*
 * Describes a stock item whose three prices are nullable integers, while Quantity always holds a
 * value.
 */
using System;

namespace Practice1_Web.Models
{
    public class item
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Discription_ { get; set; }
        public Nullable<int> Category { get; set; }
        public string Pic { get; set; }
        public Nullable<int> BuyingPrice { get; set; }
        public Nullable<int> Price { get; set; }
        public Nullable<int> SellingPrice { get; set; }
        public int Quantity { get; set; }

        /// <summary>
        /// Category keeps the link as a plain number, and this property holds the Category object
        /// itself; being virtual lets Entity Framework lazy-load it.
        /// </summary>
        public virtual Category Category1 { get; set; }
    }
}
