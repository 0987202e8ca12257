// Stand-in for the Wilson ORMapper, written for this project (the ORMapper is not served by any registry):
// the SQL it sends. Every value travels as a SqlClient parameter (@p0, @p1, ...; SqlClient sends the command as
// sp_executesql); table and column names come from the mapping file, unquoted. The text is PostgreSQL's dialect,
// since the SQL Server stand-in hands it to PostgreSQL unchanged: INSERT/UPDATE/DELETE ... RETURNING reports the new
// key, the new row version and whether a row was hit (the stand-in sends no row counts for sp_executesql), and link
// rows are added with ON CONFLICT DO NOTHING.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Wilson.ORMapper
{
    internal sealed class Statement
    {
        private readonly StringBuilder m_text = new StringBuilder();
        private readonly List<SqlParameter> m_parameters = new List<SqlParameter>();

        public Statement Append(string text)
        {
            m_text.Append(text);
            return this;
        }

        /// <summary>Appends a placeholder for the value and records the value as a parameter.</summary>
        public Statement Value(object value, Type declaredType)
        {
            string name = "@p" + m_parameters.Count.ToString(System.Globalization.CultureInfo.InvariantCulture);
            m_parameters.Add(Sql.Parameter(name, value, declaredType));
            m_text.Append(name);
            return this;
        }

        public SqlCommand Command(Transaction transaction)
        {
            var command = new SqlCommand(m_text.ToString(), transaction.Connection, transaction.SqlTransaction)
            {
                CommandType = CommandType.Text,
            };
            command.Parameters.AddRange(m_parameters.ToArray());
            return command;
        }

        public override string ToString() { return m_text.ToString(); }
    }

    internal static class Sql
    {
        public static string ColumnList(EntityMap entity, string alias)
        {
            return string.Join(", ", entity.Attributes.Select(a => alias + "." + a.Field));
        }

        public static Statement SelectAll(EntityMap entity, string whereClause)
        {
            var statement = new Statement()
                .Append("SELECT ").Append(ColumnList(entity, "t")).Append(" FROM ").Append(entity.Table).Append(" t");
            if (!string.IsNullOrEmpty(whereClause) && whereClause.Trim().Length > 0)
            {
                statement.Append(" WHERE ").Append(whereClause);
            }
            return statement.Append(" ORDER BY t.").Append(entity.Key.Field);
        }

        public static Statement SelectByKey(EntityMap entity, object key)
        {
            return new Statement()
                .Append("SELECT ").Append(ColumnList(entity, "t")).Append(" FROM ").Append(entity.Table).Append(" t")
                .Append(" WHERE t.").Append(entity.Key.Field).Append(" = ").Value(key, entity.Key.MemberType);
        }

        /// <summary>The rows of the relation's target entity linked to the owner with this key.</summary>
        public static Statement SelectRelated(RelationMap relation, object ownerKey)
        {
            EntityMap target = relation.Target;
            return new Statement()
                .Append("SELECT ").Append(ColumnList(target, "t")).Append(" FROM ").Append(target.Table).Append(" t")
                .Append(" JOIN ").Append(relation.Table).Append(" l ON l.").Append(relation.ManyToField)
                .Append(" = t.").Append(target.Key.Field)
                .Append(" WHERE l.").Append(relation.Field).Append(" = ").Value(ownerKey, relation.Owner.Key.MemberType)
                .Append(" ORDER BY t.").Append(target.Key.Field);
        }

        /// <summary>The keys linked to the owner with this key, straight from the link table.</summary>
        public static Statement SelectLinkedKeys(RelationMap relation, object ownerKey)
        {
            return new Statement()
                .Append("SELECT l.").Append(relation.ManyToField).Append(" FROM ").Append(relation.Table).Append(" l")
                .Append(" WHERE l.").Append(relation.Field).Append(" = ").Value(ownerKey, relation.Owner.Key.MemberType);
        }

        public static Statement InsertLink(RelationMap relation, object ownerKey, object targetKey)
        {
            return new Statement()
                .Append("INSERT INTO ").Append(relation.Table).Append(" (").Append(relation.Field).Append(", ")
                .Append(relation.ManyToField).Append(") VALUES (").Value(ownerKey, relation.Owner.Key.MemberType)
                .Append(", ").Value(targetKey, relation.Target.Key.MemberType).Append(") ON CONFLICT DO NOTHING");
        }

        public static Statement DeleteLink(RelationMap relation, object ownerKey, object targetKey)
        {
            return new Statement()
                .Append("DELETE FROM ").Append(relation.Table).Append(" WHERE ").Append(relation.Field).Append(" = ")
                .Value(ownerKey, relation.Owner.Key.MemberType).Append(" AND ").Append(relation.ManyToField).Append(" = ")
                .Value(targetKey, relation.Target.Key.MemberType);
        }

        /// <summary>Removes every link row whose column holds this key.</summary>
        public static Statement DeleteLinks(string table, string column, object key, Type keyType)
        {
            return new Statement()
                .Append("DELETE FROM ").Append(table).Append(" WHERE ").Append(column).Append(" = ").Value(key, keyType);
        }

        /// <summary>INSERT of the written attributes (and the key when the application assigns it), returning the
        /// key and the columns the database maintains.</summary>
        public static Statement Insert(EntityMap entity, Func<AttributeMap, object> valueOf)
        {
            List<AttributeMap> columns = entity.Attributes
                .Where(a => a == entity.Key ? entity.KeyType == KeyType.User : a.IsWritten)
                .ToList();
            var statement = new Statement().Append("INSERT INTO ").Append(entity.Table);
            if (columns.Count == 0)
            {
                statement.Append(" DEFAULT VALUES");
            }
            else
            {
                statement.Append(" (").Append(string.Join(", ", columns.Select(a => a.Field))).Append(") VALUES (");
                for (int i = 0; i < columns.Count; i++)
                {
                    if (i > 0)
                    {
                        statement.Append(", ");
                    }
                    statement.Value(valueOf(columns[i]), columns[i].MemberType);
                }
                statement.Append(")");
            }
            return statement.Append(" RETURNING ").Append(ReturnedColumns(entity));
        }

        /// <summary>UPDATE of the written attributes where key and row version still match, returning the columns
        /// the database maintains; no row returned means the row changed or went away.</summary>
        public static Statement Update(EntityMap entity, Func<AttributeMap, object> valueOf)
        {
            List<AttributeMap> columns = entity.Attributes.Where(a => a != entity.Key && a.IsWritten).ToList();
            var statement = new Statement().Append("UPDATE ").Append(entity.Table).Append(" SET ");
            if (columns.Count == 0)
            {
                // Nothing to write, but the row is still touched so that its row version moves on.
                statement.Append(entity.Key.Field).Append(" = ").Append(entity.Key.Field);
            }
            for (int i = 0; i < columns.Count; i++)
            {
                if (i > 0)
                {
                    statement.Append(", ");
                }
                statement.Append(columns[i].Field).Append(" = ").Value(valueOf(columns[i]), columns[i].MemberType);
            }
            AppendKeyAndVersion(statement, entity, valueOf);
            return statement.Append(" RETURNING ").Append(ReturnedColumns(entity));
        }

        public static Statement Delete(EntityMap entity, Func<AttributeMap, object> valueOf)
        {
            var statement = new Statement().Append("DELETE FROM ").Append(entity.Table);
            AppendKeyAndVersion(statement, entity, valueOf);
            return statement.Append(" RETURNING ").Append(entity.Key.Field);
        }

        private static void AppendKeyAndVersion(Statement statement, EntityMap entity, Func<AttributeMap, object> valueOf)
        {
            statement.Append(" WHERE ").Append(entity.Key.Field).Append(" = ").Value(valueOf(entity.Key), entity.Key.MemberType);
            foreach (AttributeMap version in entity.Concurrency)
            {
                object value = valueOf(version);
                // An object that never had a row version (not read from the database) is not checked.
                if (value != null && !(value is DBNull))
                {
                    statement.Append(" AND ").Append(version.Field).Append(" = ").Value(value, version.MemberType);
                }
            }
        }

        private static string ReturnedColumns(EntityMap entity)
        {
            return string.Join(", ", new[] { entity.Key }.Concat(entity.DatabaseMaintained).Select(a => a.Field));
        }

        public static SqlParameter Parameter(string name, object value, Type declaredType)
        {
            if (value != null && value.GetType().IsEnum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), System.Globalization.CultureInfo.InvariantCulture);
            }
            Type type = value != null && !(value is DBNull) ? value.GetType() : (Nullable.GetUnderlyingType(declaredType ?? typeof(string)) ?? declaredType ?? typeof(string));
            if (type.IsEnum)
            {
                type = Enum.GetUnderlyingType(type);
            }
            var parameter = new SqlParameter(name, DbTypeOf(type));
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        private static SqlDbType DbTypeOf(Type type)
        {
            if (type == typeof(int)) return SqlDbType.Int;
            if (type == typeof(long)) return SqlDbType.BigInt;
            if (type == typeof(short)) return SqlDbType.SmallInt;
            if (type == typeof(byte)) return SqlDbType.TinyInt;
            if (type == typeof(bool)) return SqlDbType.Bit;
            if (type == typeof(byte[])) return SqlDbType.VarBinary;
            if (type == typeof(DateTime)) return SqlDbType.DateTime;
            if (type == typeof(Guid)) return SqlDbType.UniqueIdentifier;
            if (type == typeof(double)) return SqlDbType.Float;
            if (type == typeof(float)) return SqlDbType.Real;
            if (type == typeof(decimal)) return SqlDbType.Decimal;
            return SqlDbType.NVarChar;
        }
    }
}
