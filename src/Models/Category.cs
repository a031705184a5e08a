/*
 * A product category row, which items reference by its Id.
 */
namespace Practice1_Web.Models
{
    public class Category
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
