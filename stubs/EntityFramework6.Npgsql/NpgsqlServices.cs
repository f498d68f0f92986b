// Stand-in for EntityFramework6.Npgsql (EF6's PostgreSQL provider), which no registry here serves.
// Only what this application needs: a provider manifest for the store types int4 and text, SQL for
// the query trees its LINQ and Find calls produce (scan, filter, project, limit), inserts that return
// the generated key, deletes, and the database-exists check. Connections and commands are Npgsql's.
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

        protected override string GetDbProviderManifestToken(DbConnection connection) => "15";

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) => new Manifest();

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

        class SqlWriter
        {
            public NpgsqlCommand Command;

            public string Sql(DbCommandTree tree)
            {
                switch (tree)
                {
                    case DbQueryCommandTree query:
                        return Select(query.Query);
                    case DbInsertCommandTree insert:
                        var clauses = insert.SetClauses.Cast<DbSetClause>();
                        return "INSERT INTO " + From(insert.Target)
                            + " (" + string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name)))
                            + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")"
                            + (insert.Returning == null ? "" : " RETURNING " + Columns((DbNewInstanceExpression)insert.Returning));
                    case DbDeleteCommandTree delete:
                        return "DELETE FROM " + From(delete.Target) + " WHERE " + Sql(delete.Predicate);
                }
                throw new NotSupportedException(tree.CommandTreeKind.ToString());
            }

            string Select(DbExpression e)
            {
                switch (e)
                {
                    case DbScanExpression scan:
                        return "SELECT * FROM " + Relation(scan);
                    case DbFilterExpression filter:
                        return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                    case DbProjectExpression project:
                        return "SELECT " + Columns((DbNewInstanceExpression)project.Projection) + " FROM " + From(project.Input);
                    case DbLimitExpression limit:
                        return "SELECT * FROM " + Relation(limit.Argument) + " AS \"limited\" LIMIT " + Sql(limit.Limit);
                }
                throw new NotSupportedException(e.ExpressionKind.ToString());
            }

            string Relation(DbExpression e) =>
                e is DbScanExpression scan ? Quote(scan.Target.Table ?? scan.Target.Name) : "(" + Select(e) + ")";

            string From(DbExpressionBinding binding) => Relation(binding.Expression) + " AS " + Quote(binding.VariableName);

            string Columns(DbNewInstanceExpression row) =>
                string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(((RowType)row.ResultType.EdmType).Properties[i].Name)));

            string Sql(DbExpression e)
            {
                switch (e)
                {
                    case DbPropertyExpression property:
                        return Sql(property.Instance) + "." + Quote(property.Property.Name);
                    case DbVariableReferenceExpression variable:
                        return Quote(variable.VariableName);
                    case DbParameterReferenceExpression parameter:
                        return "@" + parameter.ParameterName;
                    case DbConstantExpression constant:
                        var name = "k" + Command.Parameters.Count;
                        Command.Parameters.AddWithValue(name, constant.Value);
                        return "@" + name;
                    case DbNullExpression _:
                        return "NULL";
                    case DbComparisonExpression equals when e.ExpressionKind == DbExpressionKind.Equals:
                        return "(" + Sql(equals.Left) + " = " + Sql(equals.Right) + ")";
                    case DbAndExpression and:
                        return "(" + Sql(and.Left) + " AND " + Sql(and.Right) + ")";
                    case DbOrExpression or:
                        return "(" + Sql(or.Left) + " OR " + Sql(or.Right) + ")";
                    case DbNotExpression not:
                        return "(NOT " + Sql(not.Argument) + ")";
                    case DbIsNullExpression isNull:
                        return "(" + Sql(isNull.Argument) + " IS NULL)";
                }
                throw new NotSupportedException(e.ExpressionKind.ToString());
            }

            static string Quote(string name) => "\"" + name + "\"";
        }

        class Manifest : DbXmlEnabledProviderManifest
        {
            public Manifest() : base(XmlReader.Create(new StringReader(
                "<ProviderManifest Namespace=\"Npgsql\" xmlns=\"http://schemas.microsoft.com/ado/2006/04/edm/providermanifest\"><Types>"
                + "<Type Name=\"int4\" PrimitiveTypeKind=\"Int32\" /><Type Name=\"text\" PrimitiveTypeKind=\"String\"><FacetDescriptions>"
                + "<MaxLength DefaultValue=\"1073741823\" Constant=\"true\" /><Unicode DefaultValue=\"true\" Constant=\"true\" /><FixedLength DefaultValue=\"false\" Constant=\"true\" />"
                + "</FacetDescriptions></Type>"
                + "</Types><Functions /></ProviderManifest>")))
            {
            }

            public override TypeUsage GetEdmType(TypeUsage storeType)
            {
                var type = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
                return type.PrimitiveTypeKind == PrimitiveTypeKind.String
                    ? TypeUsage.CreateStringTypeUsage(type, true, false)
                    : TypeUsage.CreateDefaultTypeUsage(type);
            }

            public override TypeUsage GetStoreType(TypeUsage edmType) => throw new NotSupportedException();

            protected override XmlReader GetDbInformation(string informationType) => throw new NotSupportedException();
        }
    }
}
