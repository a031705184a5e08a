/*
 * Stores an Id and five nullable integer amounts, which IDbHandler reads through GetCurrentLoad
 * and writes back through UpdateLoad.
 */
using System;

namespace Practice1_Web.Models
{
    public class Load
    {
        public int Id { get; set; }
        public Nullable<int> Ufone { get; set; }
        public Nullable<int> Jazz { get; set; }
        public Nullable<int> Warid { get; set; }
        public Nullable<int> Telenor { get; set; }
        public Nullable<int> Zong { get; set; }
    }
}
