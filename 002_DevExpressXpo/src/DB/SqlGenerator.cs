namespace DevExpress.Xpo.DB {
	using System;
	using System.Collections.Generic;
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
	}
	/// <summary>
	/// Turns a statement into SQL whose values travel as parameters.
	/// </summary>
	public abstract class BaseSqlGeneratorWithParameters {
		protected readonly ISqlGeneratorFormatter Formatter;
		protected BaseSqlGeneratorWithParameters(ISqlGeneratorFormatter formatter) {
			this.Formatter = formatter;
		}
		public abstract Query GenerateSql(BaseStatement statement);
	}
	public class SelectSqlGenerator : BaseSqlGeneratorWithParameters {
		public SelectSqlGenerator(ISqlGeneratorFormatter formatter) : base(formatter) { }
		public override Query GenerateSql(BaseStatement statement) {
			throw new NotImplementedException();
		}
	}
}
