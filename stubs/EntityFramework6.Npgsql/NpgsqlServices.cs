// Stand-in for EntityFramework6.Npgsql (EF6's PostgreSQL provider), which no registry here serves.
// Only what this application needs: a manifest for the store types int4 and text, SQL for the query
// trees its LINQ and Find calls produce, inserts returning the generated key, deletes, and the
// database-exists check. Connections and commands are Npgsql's own.
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Linq;
using System.Xml;

namespace Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public static NpgsqlServices Instance { get; } = new NpgsqlServices();

        /// <summary>
        /// Returns a fixed manifest token without opening the connection, whereas the real provider
        /// reports the connected server's version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "15";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new NpgsqlManifest();

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            try
            {
                connection.Open();
                connection.Close();
                return true;
            }
            catch (PostgresException e) when (e.SqlState == "3D000") // invalid_catalog_name
            {
                return false;
            }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            foreach (var parameter in commandTree.Parameters)
            {
                var isInt = ((PrimitiveType)parameter.Value.EdmType).PrimitiveTypeKind == PrimitiveTypeKind.Int32;
                command.Parameters.Add(new NpgsqlParameter { ParameterName = parameter.Key, DbType = isInt ? DbType.Int32 : DbType.String });
            }
            command.CommandText = new SqlWriter { Command = command }.Sql(commandTree);
            return CreateCommandDefinition(command);
        }
    }

    class SqlWriter
    {
        public NpgsqlCommand Command;

        /// <summary>
        /// Only query, insert and delete trees are translated; an update tree throws
        /// NotSupportedException here, whereas the real provider also generates UPDATE statements.
        /// </summary>
        public string Sql(DbCommandTree tree) => tree switch
        {
            DbQueryCommandTree query => Select(query.Query),
            DbInsertCommandTree insert => "INSERT INTO " + From(insert.Target)
                + " (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name)))
                + ") VALUES (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Value))) + ")"
                + (insert.Returning == null ? "" : " RETURNING " + Columns((DbNewInstanceExpression)insert.Returning)),
            DbDeleteCommandTree delete => "DELETE FROM " + From(delete.Target) + " WHERE " + Sql(delete.Predicate),
            _ => throw new NotSupportedException(tree.CommandTreeKind.ToString()),
        };

        string Select(DbExpression e) => e switch
        {
            DbScanExpression _ => "SELECT * FROM " + Relation(e),
            DbFilterExpression filter => "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate),
            DbProjectExpression project => "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input),
            DbLimitExpression limit => "SELECT * FROM " + Relation(limit.Argument) + " AS \"limited\" LIMIT " + Sql(limit.Limit),
            _ => throw new NotSupportedException(e.ExpressionKind.ToString()),
        };

        string Relation(DbExpression e) => e is DbScanExpression scan ? Quote(scan.Target.Table ?? scan.Target.Name) : "(" + Select(e) + ")";

        string From(DbExpressionBinding binding) => Relation(binding.Expression) + " AS " + Quote(binding.VariableName);

        string Columns(DbNewInstanceExpression row) =>
            string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(((RowType)row.ResultType.EdmType).Properties[i].Name)));

        /// <summary>
        /// Equals is the only comparison translated; other comparisons, arithmetic and function
        /// calls throw here, whereas the real provider turns them into SQL.
        /// </summary>
        string Sql(DbExpression e) => e switch
        {
            DbPropertyExpression property => Sql(property.Instance) + "." + Quote(property.Property.Name),
            DbVariableReferenceExpression variable => Quote(variable.VariableName),
            DbParameterReferenceExpression parameter => "@" + parameter.ParameterName,
            DbConstantExpression constant => "@" + Command.Parameters.AddWithValue("k" + Command.Parameters.Count, constant.Value).ParameterName,
            DbNullExpression _ => "NULL",
            DbComparisonExpression equals when e.ExpressionKind == DbExpressionKind.Equals => "(" + Sql(equals.Left) + " = " + Sql(equals.Right) + ")",
            DbAndExpression and => "(" + Sql(and.Left) + " AND " + Sql(and.Right) + ")",
            DbOrExpression or => "(" + Sql(or.Left) + " OR " + Sql(or.Right) + ")",
            DbNotExpression not => "(NOT " + Sql(not.Argument) + ")",
            DbIsNullExpression isNull => "(" + Sql(isNull.Argument) + " IS NULL)",
            _ => throw new NotSupportedException(e.ExpressionKind.ToString()),
        };

        static string Quote(string name) => "\"" + name + "\"";
    }

    class NpgsqlManifest : DbXmlEnabledProviderManifest
    {
        public NpgsqlManifest() : base(XmlReader.Create(new StringReader(
            "<ProviderManifest Namespace=\"Npgsql\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>"
            + "<Type Name=\"int4\" PrimitiveTypeKind=\"Int32\" /><Type Name=\"text\" PrimitiveTypeKind=\"String\"><FacetDescriptions>"
            + "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" /><Unicode DefaultValue=\"true\" Constant=\"true\" />"
            + "<FixedLength DefaultValue=\"false\" Constant=\"true\" /></FacetDescriptions></Type></Types><Functions /></ProviderManifest>")))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var type = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            return type.PrimitiveTypeKind == PrimitiveTypeKind.String ? TypeUsage.CreateStringTypeUsage(type, true, false) : TypeUsage.CreateDefaultTypeUsage(type);
        }

        /// <summary>
        /// Throws instead of mapping an EDM type to its PostgreSQL store type, as the real manifest
        /// does.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType) => throw new NotSupportedException();

        protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException();
    }
}
