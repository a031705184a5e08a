using System;

namespace Practice1_Web.Models
{
    /// <summary>
    /// A person who signs in; a user without a Type may not handle orders.
    /// </summary>
    public class user
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
        public string MobileNo { get; set; }
        public string Email { get; set; }
        public string Type { get; set; }
    }
}
