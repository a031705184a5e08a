/*
 * Records one sale, where ItemId, Quntity and Date always hold values but UserId, Profit and Price
 * are nullable and may be absent.
 */
using System;

namespace Practice1_Web.Models
{
    public class Sale
    {
        public int Id { get; set; }
        public int ItemId { get; set; }
        public int Quntity { get; set; }
        public Nullable<int> UserId { get; set; }
        public string DeliveryStatus { get; set; }
        public System.DateTime Date { get; set; }
        public Nullable<double> Profit { get; set; }
        public Nullable<double> Price { get; set; }
    }
}
