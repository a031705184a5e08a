// Stand-in: a small Entity Framework 6 provider for PostgreSQL over Npgsql, written for the queries,
// inserts, updates and deletes of this app, because no EF6 provider for PostgreSQL is served.
// It is not a general provider: other query shapes throw NotSupportedException.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;
using Npgsql;

namespace PostgresEF6
{
    public class PostgresProviderServices : DbProviderServices
    {
        public static readonly PostgresProviderServices Instance = new PostgresProviderServices();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = new SqlGenerator(command).Generate(commandTree);
            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // Gives the fixed token "15" and never reads the connection, unlike the Npgsql EF6
            // provider, which takes the token from the connected server's version.
            return "15";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new PostgresManifest();
        }
    }

    /// <summary>
    /// The store types the app's columns map to: int4, float8, text, bool and timestamp.
    /// </summary>
    public class PostgresManifest : DbXmlEnabledProviderManifest
    {
        const string Types = @"<ProviderManifest Namespace='PostgreSQL' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'><Types>
<Type Name='int4' PrimitiveTypeKind='Int32' /><Type Name='float8' PrimitiveTypeKind='Double' /><Type Name='bool' PrimitiveTypeKind='Boolean' />
<Type Name='text' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength DefaultValue='1073741823' Constant='true' />
<Unicode DefaultValue='true' Constant='true' /><FixedLength DefaultValue='false' Constant='true' /></FacetDescriptions></Type>
<Type Name='timestamp' PrimitiveTypeKind='DateTime'><FacetDescriptions><Precision Minimum='0' Maximum='6' DefaultValue='6' Constant='false' /></FacetDescriptions></Type>
</Types></ProviderManifest>";

        static readonly Dictionary<PrimitiveTypeKind, string> StoreNames = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Int32, "int4" }, { PrimitiveTypeKind.Double, "float8" }, { PrimitiveTypeKind.Boolean, "bool" },
            { PrimitiveTypeKind.String, "text" }, { PrimitiveTypeKind.DateTime, "timestamp" }
        };

        public PostgresManifest() : base(XmlReader.Create(new StringReader(Types))) { }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            return edmType.PrimitiveTypeKind == PrimitiveTypeKind.String
                ? TypeUsage.CreateStringTypeUsage(edmType, true, false)
                : TypeUsage.CreateDefaultTypeUsage(edmType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            string name;
            // Only these five kinds have a store type here; Int64, Decimal, Byte and the rest
            // throw, while the Npgsql EF6 provider maps them to types such as int8 and numeric.
            if (!StoreNames.TryGetValue(kind, out name))
                throw new NotSupportedException("No PostgreSQL type for " + kind);
            var storeType = StoreTypeNameToStorePrimitiveType[name];
            if (kind == PrimitiveTypeKind.String) return TypeUsage.CreateStringTypeUsage(storeType, true, false);
            if (kind == PrimitiveTypeKind.DateTime) return TypeUsage.CreateDateTimeTypeUsage(storeType, null);
            return TypeUsage.CreateDefaultTypeUsage(storeType);
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Throws for every information type, where the Npgsql EF6 manifest returns its store
            // schema definition and mapping XML.
            throw new NotSupportedException(informationType);
        }
    }

    /// <summary>
    /// Writes one command tree as PostgreSQL text; every constant goes out as a parameter of the command.
    /// </summary>
    class SqlGenerator
    {
        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, "=" }, { DbExpressionKind.NotEquals, "<>" }, { DbExpressionKind.LessThan, "<" },
            { DbExpressionKind.GreaterThan, ">" }, { DbExpressionKind.LessThanOrEquals, "<=" },
            { DbExpressionKind.GreaterThanOrEquals, ">=" }, { DbExpressionKind.And, "AND" }, { DbExpressionKind.Or, "OR" }
        };

        readonly NpgsqlCommand command;
        int aliases;

        public SqlGenerator(NpgsqlCommand command)
        {
            this.command = command;
        }

        public string Generate(DbCommandTree tree)
        {
            foreach (var parameter in tree.Parameters)
                AddParameter(parameter.Key, parameter.Value, null);
            var query = tree as DbQueryCommandTree;
            if (query != null) return Relation(query.Query);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
                return "INSERT INTO " + Target(insert.Target)
                    + " (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Column(c.Property))) + ") VALUES ("
                    + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Value))) + ")" + Returning(insert.Returning);
            var update = tree as DbUpdateCommandTree;
            if (update != null)
                return "UPDATE " + Target(update.Target) + " SET "
                    + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Column(c.Property) + " = " + Sql(c.Value)))
                    + " WHERE " + Sql(update.Predicate) + Returning(update.Returning);
            // Any tree that is not a query, insert or update is cast as a delete, so a function
            // command tree ends in an InvalidCastException here, where a full EF6 provider writes
            // a call of the stored function.
            var delete = (DbDeleteCommandTree)tree;
            return "DELETE FROM " + Target(delete.Target) + " WHERE " + Sql(delete.Predicate);
        }

        string Relation(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(((DbScanExpression)e).Target);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + SelectList(project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    return "SELECT * FROM (" + Relation(limit.Argument) + ") AS " + Quote("L" + aliases++) + " LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.GroupBy:
                    // Only a whole-set aggregate such as Max, whose argument names the group variable.
                    var group = (DbGroupByExpression)e;
                    // GroupBy with keys throws, where the Npgsql EF6 provider writes GROUP BY.
                    if (group.Keys.Count > 0) throw new NotSupportedException("GroupBy keys");
                    var columns = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    return "SELECT " + string.Join(", ", group.Aggregates.Select((a, i) => ((DbFunctionAggregate)a).Function.Name.ToUpperInvariant()
                        + "(" + Sql(a.Arguments[0]) + ") AS " + Quote(columns[i].Name)))
                        + " FROM (" + Relation(group.Input.Expression) + ") AS " + Quote(group.Input.GroupVariableName);
                default:
                    // Sort, Join, Skip, Distinct and every other relation kind throw, where the
                    // Npgsql EF6 provider writes ORDER BY, JOIN, OFFSET and DISTINCT.
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        string Sql(DbExpression e)
        {
            string op;
            var binary = e as DbBinaryExpression;
            if (binary != null && Operators.TryGetValue(e.ExpressionKind, out op))
                return "(" + Sql(binary.Left) + " " + op + " " + Sql(binary.Right) + ")";
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return AddParameter("c" + command.Parameters.Count, e.ResultType, ((DbConstantExpression)e).Value);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)e).VariableName);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return Sql(property.Instance) + "." + Quote(property.Property.Name);
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Function:
                    var function = (DbFunctionExpression)e;
                    if (function.Function.NamespaceName == "Edm" && (function.Function.Name == "Month" || function.Function.Name == "Day"))
                        return "CAST(EXTRACT(" + function.Function.Name.ToUpperInvariant() + " FROM " + Sql(function.Arguments[0]) + ") AS int4)";
                    // Only the canonical Month and Day functions are written; every other function
                    // throws, unlike the Npgsql EF6 provider, which translates most canonical
                    // functions.
                    throw new NotSupportedException(function.Function.FullName);
                default:
                    throw new NotSupportedException(e.ExpressionKind.ToString());
            }
        }

        string SelectList(DbExpression e)
        {
            var row = (DbNewInstanceExpression)e;
            var columns = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, i) => Sql(argument) + " AS " + Quote(columns[i].Name)));
        }

        string From(DbExpressionBinding binding)
        {
            return "(" + Relation(binding.Expression) + ") AS " + Quote(binding.VariableName);
        }

        string Target(DbExpressionBinding binding)
        {
            return Table(((DbScanExpression)binding.Expression).Target) + " AS " + Quote(binding.VariableName);
        }

        string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + SelectList(returning);
        }

        static string Table(EntitySetBase set)
        {
            return Quote(((EntitySet)set).Table ?? set.Name);
        }

        static string Column(DbExpression property)
        {
            return Quote(((DbPropertyExpression)property).Property.Name);
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        string AddParameter(string name, TypeUsage type, object value)
        {
            var parameter = command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            parameter.DbType = DbTypes[((PrimitiveType)type.EdmType).PrimitiveTypeKind];
            return "@" + name;
        }

        static readonly Dictionary<PrimitiveTypeKind, DbType> DbTypes = new Dictionary<PrimitiveTypeKind, DbType>
        {
            { PrimitiveTypeKind.Int32, DbType.Int32 }, { PrimitiveTypeKind.Double, DbType.Double }, { PrimitiveTypeKind.Boolean, DbType.Boolean },
            { PrimitiveTypeKind.String, DbType.String }, { PrimitiveTypeKind.DateTime, DbType.DateTime }
        };
    }
}
