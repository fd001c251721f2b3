/*
 * Writes XPO statements as SQL text in the dialect given by ISqlGeneratorFormatter. GenerateSql
 * starts an empty parameter list and the subclass writes the text. Every value met on the way goes
 * through Parameter, which appends it and puts its formatter name, such as @p0, in the text; the
 * Query then pairs that text with the list. Process turns criteria into SQL by recursing through
 * the operator tree, and it throws on any operator it has no SQL for.
 */
namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
	using DevExpress.Data.Filtering;
	/// <summary>
	/// SQL text with the values of its parameters, in order.
	/// </summary>
	public class Query {
		public readonly string Sql;
		public readonly List<object> Parameters;
		public Query(string sql, List<object> parameters) {
			this.Sql = sql;
			this.Parameters = parameters;
		}
	}
	/// <summary>
	/// The dialect a provider writes SQL in.
	/// </summary>
	public interface ISqlGeneratorFormatter {
		string FormatTable(string tableName, string alias);
		string FormatColumn(string columnName, string alias);
		string GetParameterName(int index);
	}
	/// <summary>
	/// Turns a statement into SQL whose values travel as parameters, numbered in the order they
	/// stand in the text.
	/// </summary>
	public abstract class BaseSqlGeneratorWithParameters {
		protected readonly ISqlGeneratorFormatter Formatter;
		/// <summary>
		/// This list is replaced on each GenerateSql call, so one instance must not write two
		/// statements at once, and Parameter works only inside GenerateSqlText.
		/// </summary>
		List<object> parameters;
		protected BaseSqlGeneratorWithParameters(ISqlGeneratorFormatter formatter) {
			this.Formatter = formatter;
		}
		public Query GenerateSql(BaseStatement statement) {
			parameters = new List<object>();
			return new Query(GenerateSqlText(statement), parameters);
		}
		protected abstract string GenerateSqlText(BaseStatement statement);
		protected string Parameter(object value) {
			parameters.Add(value);
			// The first value of a statement gets index 0 and the second gets 1, so the names
			// follow the order in which the text is written.
			return Formatter.GetParameterName(parameters.Count - 1);
		}
		protected string Process(IEnumerable<CriteriaOperator> operands) {
			List<string> result = new List<string>();
			foreach(CriteriaOperator operand in operands) result.Add(Process(operand));
			return String.Join(",", result);
		}
		/// <summary>
		/// Criteria over table columns as SQL; a null value is written as null.
		/// </summary>
		protected string Process(CriteriaOperator op) {
			QueryOperand column = op as QueryOperand;
			if(!ReferenceEquals(column, null)) return Formatter.FormatColumn(column.ColumnName, column.NodeAlias);
			OperandValue value = op as OperandValue;
			if(!ReferenceEquals(value, null)) return value.Value == null ? "null" : Parameter(value.Value);
			BinaryOperator binary = op as BinaryOperator;
			// Example: Text = 'a' on alias N0 gives (N0.[Text] = @p0), with 'a' as parameter 0.
			if(!ReferenceEquals(binary, null)) return "(" + Process(binary.LeftOperand) + " " + GetOperator(binary.OperatorType) + " " + Process(binary.RightOperand) + ")";
			GroupOperator group = op as GroupOperator;
			if(!ReferenceEquals(group, null)) {
				List<string> operands = group.Operands.ConvertAll(Process);
				// Only And is checked, so every other group type is joined with or.
				return "(" + String.Join(group.OperatorType == GroupOperatorType.And ? " and " : " or ", operands) + ")";
			}
			UnaryOperator unary = op as UnaryOperator;
			// Not gives not X; every other unary type is written as (X is null).
			if(!ReferenceEquals(unary, null))
				return unary.OperatorType == UnaryOperatorType.Not ? "not " + Process(unary.Operand) : "(" + Process(unary.Operand) + " is null)";
			InOperator inOperator = op as InOperator;
			// An empty list gives (1 = 0), which is always false, because SQL Server doesn't
			// accept in ().
			if(!ReferenceEquals(inOperator, null))
				return inOperator.Operands.Count == 0 ? "(1 = 0)" : "(" + Process(inOperator.LeftOperand) + " in (" + Process(inOperator.Operands) + "))";
			AggregateOperand aggregate = op as AggregateOperand;
			// Only top-level aggregates other than Exists are written, using the lowercased
			// aggregate name: Count with no expression gives count(*), and Sum over N0.[X] gives
			// sum(N0.[X]).
			if(!ReferenceEquals(aggregate, null) && aggregate.IsTopLevel && aggregate.AggregateType != Aggregate.Exists)
				return aggregate.AggregateType.ToString().ToLowerInvariant() + "(" + (ReferenceEquals(aggregate.AggregatedExpression, null) ? "*" : Process(aggregate.AggregatedExpression)) + ")";
			throw new NotSupportedException("SQL is not written for " + CriteriaOperator.ToString(op));
		}
		static string GetOperator(BinaryOperatorType type) {
			switch(type) {
				case BinaryOperatorType.Equal: return "=";
				case BinaryOperatorType.NotEqual: return "<>";
				case BinaryOperatorType.Greater: return ">";
				case BinaryOperatorType.GreaterOrEqual: return ">=";
				case BinaryOperatorType.Less: return "<";
				case BinaryOperatorType.LessOrEqual: return "<=";
				case BinaryOperatorType.Like: return "like";
				case BinaryOperatorType.Plus: return "+";
				case BinaryOperatorType.Minus: return "-";
				case BinaryOperatorType.Multiply: return "*";
				// Any type not listed above, Divide among them, is written as /.
				default: return "/";
			}
		}
		protected string Clause(string keyword, CriteriaOperator condition) {
			// With a condition, the result starts with a space so it can be appended directly:
			// Clause("where", c) gives " where (...)". With no condition it gives nothing.
			return ReferenceEquals(condition, null) ? String.Empty : " " + keyword + " " + Process(condition);
		}
	}
	/// <summary>
	/// select [top N] operands from [Table] alias [where] [group by] [having] [order by].
	/// </summary>
	public class SelectSqlGenerator : BaseSqlGeneratorWithParameters {
		public SelectSqlGenerator(ISqlGeneratorFormatter formatter) : base(formatter) { }
		protected override string GenerateSqlText(BaseStatement statement) {
			SelectStatement select = (SelectStatement)statement;
			// A TopSelectedRecords of 0 or less means no top clause; 5 gives select top 5 followed
			// by the operands.
			string sql = "select " + (select.TopSelectedRecords > 0 ? "top " + select.TopSelectedRecords + " " : String.Empty) + Process(select.Operands);
			sql += " from " + Formatter.FormatTable(select.TableName, select.Alias) + Clause("where", select.Condition);
			if(select.GroupProperties.Count > 0) sql += " group by " + Process(select.GroupProperties);
			sql += Clause("having", select.GroupCondition);
			// Example: sorting by N0.[Text] descending, then by N0.[OID] ascending, gives order by
			// N0.[Text] desc,N0.[OID] asc.
			if(select.SortProperties.Count > 0)
				sql += " order by " + String.Join(",", select.SortProperties.ConvertAll(sort => Process(sort.Property) + (sort.Direction == SortingDirection.Ascending ? " asc" : " desc")));
			return sql;
		}
	}
	/// <summary>
	/// insert into [Table] (columns) values (parameters); update alias set column = parameter, ...
	/// from [Table] alias [where]; delete alias from [Table] alias [where].
	/// </summary>
	public class ModificationSqlGenerator : BaseSqlGeneratorWithParameters {
		public ModificationSqlGenerator(ISqlGeneratorFormatter formatter) : base(formatter) { }
		protected override string GenerateSqlText(BaseStatement statement) {
			ModificationStatement modification = (ModificationStatement)statement;
			List<string> columns = new List<string>();
			List<string> values = new List<string>();
			List<string> assignments = new List<string>();
			// Operands and Parameters are parallel lists: operand i must be a QueryOperand, and
			// its column takes Parameters[i]. These values get @p0 upward, ahead of any condition
			// value.
			for(int i = 0; i < modification.Operands.Count; i++) {
				columns.Add(Formatter.FormatColumn(((QueryOperand)modification.Operands[i]).ColumnName, null));
				values.Add(Parameter(modification.Parameters[i]));
				assignments.Add(columns[i] + " = " + values[i]);
			}
			// Insert uses the bare table name; update and delete use the alias that the where
			// clause's columns refer to.
			string table = Formatter.FormatTable(statement.TableName, statement.Alias);
			if(statement is InsertStatement)
				return "insert into " + Formatter.FormatTable(statement.TableName, null) + " (" + String.Join(",", columns) + ") values (" + String.Join(",", values) + ")";
			// Example: update N0 set [Text] = @p0 from [buttons] N0 where (N0.[OID] = @p1).
			if(statement is UpdateStatement)
				return "update " + statement.Alias + " set " + String.Join(",", assignments) + " from " + table + Clause("where", statement.Condition);
			// Any statement that is neither an insert nor an update is written as a delete.
			return "delete " + statement.Alias + " from " + table + Clause("where", statement.Condition);
		}
	}
}
