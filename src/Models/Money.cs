/*
 * Pairs an id with a balance held as a double.
 */
namespace Practice1_Web.Models
{
    public class Money
    {
        public int id { get; set; }
        public double balance { get; set; }
    }
}
