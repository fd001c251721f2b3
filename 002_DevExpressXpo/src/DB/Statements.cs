namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Generators;
	/// <summary>
	/// A column of the table a statement names by its alias; read the way a property is read.
	/// </summary>
	public class QueryOperand : OperandProperty {
		public string ColumnName;
		public string NodeAlias;
		public QueryOperand(string columnName, string nodeAlias) : base(columnName) {
			this.ColumnName = columnName;
			this.NodeAlias = nodeAlias;
		}
	}
	public class SortingColumn {
		public CriteriaOperator Property;
		public SortingDirection Direction;
		public SortingColumn(CriteriaOperator property, SortingDirection direction) {
			this.Property = property;
			this.Direction = direction;
		}
	}
	/// <summary>
	/// A statement over one table: the operands it reads or writes and the rows it applies to.
	/// </summary>
	public abstract class BaseStatement {
		public string TableName;
		public string Alias;
		public CriteriaOperatorCollection Operands = new CriteriaOperatorCollection();
		public CriteriaOperator Condition;
		/// <summary>
		/// For each table the statements read, the columns (as keys) that their operands, conditions,
		/// sort and group properties name through the statement's alias.
		/// </summary>
		public static Dictionary<string, Dictionary<string, object>> GetTablesColumns(params BaseStatement[] statements) {
			Dictionary<string, Dictionary<string, object>> result = new Dictionary<string, Dictionary<string, object>>();
			foreach(BaseStatement statement in statements) {
				Dictionary<string, object> columns;
				if(!result.TryGetValue(statement.TableName, out columns)) result.Add(statement.TableName, columns = new Dictionary<string, object>());
				List<CriteriaOperator> criteria = new List<CriteriaOperator>(statement.Operands) { statement.Condition };
				SelectStatement select = statement as SelectStatement;
				if(select != null) {
					criteria.AddRange(select.GroupProperties);
					criteria.Add(select.GroupCondition);
					criteria.AddRange(select.SortProperties.ConvertAll(sort => sort.Property));
				}
				foreach(CriteriaOperator op in criteria)
					StatementGenerator.Rewrite(op, leaf => {
						QueryOperand column = leaf as QueryOperand;
						if(!ReferenceEquals(column, null) && column.NodeAlias == statement.Alias) columns[column.ColumnName] = column.ColumnName;
						return leaf;
					});
			}
			return result;
		}
	}
	public class SelectStatement : BaseStatement {
		public List<SortingColumn> SortProperties = new List<SortingColumn>();
		public CriteriaOperatorCollection GroupProperties = new CriteriaOperatorCollection();
		public CriteriaOperator GroupCondition;
		/// <summary>
		/// Zero selects every row.
		/// </summary>
		public int TopSelectedRecords;
	}
	/// <summary>
	/// A change to rows; Parameters holds a value for each operand.
	/// </summary>
	public abstract class ModificationStatement : BaseStatement {
		public List<object> Parameters = new List<object>();
	}
	public class InsertStatement : ModificationStatement {
		/// <summary>
		/// The column the store fills itself; its value comes back in ModificationResult.Identities.
		/// </summary>
		public string IdentityColumn;
	}
	public class UpdateStatement : ModificationStatement {
	}
	public class DeleteStatement : ModificationStatement {
	}
	public class SelectStatementResult {
		public object[][] Rows;
		public SelectStatementResult(object[][] rows) {
			this.Rows = rows;
		}
	}
	/// <summary>
	/// One result per select, in the order they were given.
	/// </summary>
	public class SelectedData {
		public SelectStatementResult[] ResultSet;
		public SelectedData(params SelectStatementResult[] resultSet) {
			this.ResultSet = resultSet;
		}
	}
	/// <summary>
	/// One identity per insert that has an IdentityColumn, in statement order.
	/// </summary>
	public class ModificationResult {
		public object[] Identities;
		public ModificationResult(object[] identities) {
			this.Identities = identities;
		}
	}
}
