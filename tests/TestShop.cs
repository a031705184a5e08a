/*
 * Gives every test the same starting point and controller setup: Reset empties the database and
 * lays out the schema again, and Controller builds a controller through the app's own resolver
 * with a fake HTTP context. Because all tests share one database, the assembly runs them one at a
 * time.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Npgsql;
using Practice1_Web;
using Practice1_Web.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Practice1_Web.Tests
{
    /// <summary>
    /// Lays the schema anew in the test database and builds controllers as Global.asax does, with a session.
    /// </summary>
    public static class TestShop
    {
        public static void Reset()
        {
            // The connection string has the context's name and comes from the test configuration;
            // schema.sql is read relative to the working directory.
            var connection = ConfigurationManager.ConnectionStrings["NorbedexEntities1"].ConnectionString;
            using (var db = new NpgsqlConnection(connection))
            using (var command = new NpgsqlCommand("DROP SCHEMA public CASCADE; CREATE SCHEMA public;" + File.ReadAllText("schema.sql"), db))
            {
                // Dropping the public schema with CASCADE removes every table and sequence in it,
                // so the tests can expect ids from 1.
                db.Open();
                command.ExecuteNonQuery();
            }
        }

        public static T Controller<T>(user signedIn) where T : Controller
        {
            // Only types with an IDbHandler constructor work here, since CreateController gives
            // null for others.
            var controller = (T)MvcApplication.CreateController(typeof(T));
            var context = new Context();
            // A null user leaves the controller as a visitor who has not signed in.
            context.Session["user"] = signedIn;
            controller.ControllerContext = new ControllerContext(context, new RouteData(), controller);
            return controller;
        }

        class Context : HttpContextBase
        {
            readonly HttpSessionStateBase session = new Session();
            readonly HttpRequestBase request = new Request();
            public override HttpSessionStateBase Session { get { return session; } }
            public override HttpRequestBase Request { get { return request; } }
        }

        public class Request : HttpRequestBase
        {
            public readonly NameValueCollection Values = new NameValueCollection();
            /// <summary>
            /// Reads only Values; a key never set gives null.
            /// </summary>
            public override string this[string key] { get { return Values[key]; } }
        }

        class Session : HttpSessionStateBase
        {
            readonly Hashtable values = new Hashtable();
            /// <summary>
            /// Hashtable gives null for a missing key, so reading an unset session entry returns
            /// null instead of throwing.
            /// </summary>
            public override object this[string name] { get { return values[name]; } set { values[name] = value; } }
        }
    }
}
