// Stand-in for the SQL Server database, which these machines lack: a store that keeps its tables in
// memory and, given a file path, in an XML file that it loads at start and writes after each change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Exceptions;

namespace DataStore {
	/// <summary>
	/// Runs statements with the criteria evaluator: a row is a dictionary from column to value.
	/// Text compares without regard to case, as SQL Server's default collation does.
	/// </summary>
	public class MemoryStore : IDataStore, IDataStoreSchemaExplorer {
		class Table {
			public readonly DBTable Schema;
			public readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
			public long LastIdentity;
			public Table(string name) { Schema = new DBTable(name); }
			public DBColumn FindColumn(string name) {
				return Schema.Columns.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
			}
		}
		/// <summary>
		/// The rows of one group, read as its first row, with every row for its aggregates.
		/// </summary>
		class Group {
			public readonly List<Dictionary<string, object>> Rows = new List<Dictionary<string, object>>();
		}
		class RowDescriptor : EvaluatorContextDescriptor {
			public override object GetPropertyValue(object source, EvaluatorProperty property) {
				Group group = source as Group;
				Dictionary<string, object> row = group != null ? group.Rows[0] : (Dictionary<string, object>)source;
				object value;
				if(!row.TryGetValue(property.PropertyPath, out value))
					throw new SchemaCorrectionNeededException("Column '" + property.PropertyPath + "' not found");
				return value;
			}
			public override EvaluatorContext GetNestedContext(object source, string propertyPath) {
				throw new NotSupportedException("Rows hold no nested objects: " + propertyPath);
			}
			public override IEnumerable GetCollectionContexts(object source, string collectionName) {
				Group group = source as Group;
				return new CollectionContexts(this, group != null ? (IEnumerable)group.Rows : new object[] { source });
			}
		}
		static readonly RowDescriptor descriptor = new RowDescriptor();
		readonly ExpressionEvaluatorCore evaluator = new ExpressionEvaluatorCore(false);
		readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
		readonly AutoCreateOption autoCreateOption;
		readonly string filePath;
		public MemoryStore(AutoCreateOption autoCreateOption) : this(autoCreateOption, null) { }
		public MemoryStore(AutoCreateOption autoCreateOption, string filePath) {
			this.autoCreateOption = autoCreateOption;
			this.filePath = filePath;
			if(filePath != null && File.Exists(filePath)) Load();
		}
		public AutoCreateOption AutoCreateOption { get { return autoCreateOption; } }
		bool CanChangeSchema { get { return autoCreateOption == AutoCreateOption.DatabaseAndSchema || autoCreateOption == AutoCreateOption.SchemaOnly; } }
		public UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables) {
			lock(this.tables) {
				if(dontCreateIfFirstTableNotExist && tables.Length > 0 && !this.tables.ContainsKey(tables[0].Name))
					return UpdateSchemaResult.FirstTableNotExists;
				bool changed = false;
				foreach(DBTable wanted in tables) {
					Table table;
					if(!this.tables.TryGetValue(wanted.Name, out table)) {
						if(!CanChangeSchema) throw new SchemaCorrectionNeededException("Table '" + wanted.Name + "' not found");
						table = new Table(wanted.Name);
						this.tables.Add(wanted.Name, table);
						changed = true;
					}
					foreach(DBColumn column in wanted.Columns) {
						if(table.FindColumn(column.Name) != null) continue;
						if(!CanChangeSchema) throw new SchemaCorrectionNeededException("Column '" + column.Name + "' of table '" + wanted.Name + "' not found");
						table.Schema.Columns.Add(column);
						foreach(Dictionary<string, object> row in table.Rows) row[column.Name] = null;
						changed = true;
					}
				}
				if(changed) Save();
				return UpdateSchemaResult.SchemaExists;
			}
		}
		Table GetTable(string name) {
			Table table;
			if(!tables.TryGetValue(name, out table)) throw new SchemaCorrectionNeededException("Table '" + name + "' not found");
			return table;
		}
		bool IsTrue(object source, CriteriaOperator condition) {
			return ReferenceEquals(condition, null) || true.Equals(evaluator.Evaluate(new EvaluatorContext(descriptor, source), condition));
		}
		public SelectedData SelectData(params SelectStatement[] selects) {
			lock(tables) {
				return new SelectedData(selects.Select(Select).ToArray());
			}
		}
		static bool HasTopLevelAggregate(CriteriaOperator op) {
			AggregateOperand aggregate = op as AggregateOperand;
			if(!ReferenceEquals(aggregate, null)) return aggregate.IsTopLevel;
			BinaryOperator binary = op as BinaryOperator;
			return !ReferenceEquals(binary, null) && (HasTopLevelAggregate(binary.LeftOperand) || HasTopLevelAggregate(binary.RightOperand));
		}
		/// <summary>
		/// Filters the rows; with group properties or top-level aggregates, groups them (with no
		/// group properties, all rows form one group) and filters the groups; then sorts and takes
		/// the top.
		/// </summary>
		SelectStatementResult Select(SelectStatement select) {
			List<object> sources = GetTable(select.TableName).Rows.Where(row => IsTrue(row, select.Condition)).Cast<object>().ToList();
			if(select.GroupProperties.Count > 0 || select.Operands.Any(HasTopLevelAggregate)) {
				List<Group> groups = new List<Group>();
				Dictionary<string, Group> byValues = new Dictionary<string, Group>();
				foreach(object row in sources) {
					string values = string.Join("\u0001", select.GroupProperties.Select(p => OperandValue.ValueToString(Evaluate(row, p))).ToArray());
					Group group;
					if(!byValues.TryGetValue(values, out group)) {
						group = new Group();
						byValues.Add(values, group);
						groups.Add(group);
					}
					group.Rows.Add((Dictionary<string, object>)row);
				}
				if(groups.Count == 0 && select.GroupProperties.Count == 0) groups.Add(new Group());
				sources = groups.Where(g => IsTrue(g, select.GroupCondition)).Cast<object>().ToList();
			}
			IEnumerable<object> ordered = sources;
			foreach(SortingColumn sort in select.SortProperties.AsEnumerable().Reverse())
				ordered = Sort(ordered.ToList(), sort);
			if(select.TopSelectedRecords > 0) ordered = ordered.Take(select.TopSelectedRecords);
			return new SelectStatementResult(ordered.Select(source => select.Operands.Select(op => Evaluate(source, op)).ToArray()).ToArray());
		}
		/// <summary>
		/// A stable sort, so the sorts applied before it (the later columns) order its ties. Null
		/// comes first.
		/// </summary>
		IEnumerable<object> Sort(List<object> sources, SortingColumn sort) {
			Comparer<object> comparer = Comparer<object>.Create((a, b) => Compare(Evaluate(a, sort.Property), Evaluate(b, sort.Property)));
			return sort.Direction == SortingDirection.Ascending ? sources.OrderBy(s => s, comparer) : sources.OrderByDescending(s => s, comparer);
		}
		int Compare(object a, object b) {
			if(a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
			EvaluatorContext context = new EvaluatorContext(descriptor, null);
			if(true.Equals(evaluator.Evaluate(context, new BinaryOperator(new OperandValue(a), new OperandValue(b), BinaryOperatorType.Equal)))) return 0;
			return true.Equals(evaluator.Evaluate(context, new BinaryOperator(new OperandValue(a), new OperandValue(b), BinaryOperatorType.Less))) ? -1 : 1;
		}
		object Evaluate(object source, CriteriaOperator op) {
			return evaluator.Evaluate(new EvaluatorContext(descriptor, source), op);
		}
		public ModificationResult ModifyData(params ModificationStatement[] dmlStatements) {
			lock(tables) {
				List<object> identities = new List<object>();
				foreach(ModificationStatement statement in dmlStatements) {
					Table table = GetTable(statement.TableName);
					if(statement is InsertStatement) {
						Dictionary<string, object> row = table.Schema.Columns.ToDictionary(c => c.Name, c => (object)null, StringComparer.OrdinalIgnoreCase);
						SetValues(table, row, statement);
						string identityColumn = ((InsertStatement)statement).IdentityColumn;
						if(identityColumn != null) {
							DBColumn column = table.FindColumn(identityColumn);
							object identity = ++table.LastIdentity;
							// The identity comes back as int or long here, while
							// MSSqlConnectionProvider reads SCOPE_IDENTITY, which SQL Server
							// returns as decimal.
							if(column.ColumnType == DBColumnType.Int32) identity = Convert.ToInt32(identity);
							row[column.Name] = identity;
							identities.Add(identity);
						}
						// Keys aren't enforced: the row is added even when its key value repeats
						// another row's, whereas SQL Server rejects a duplicate primary key.
						table.Rows.Add(row);
					} else if(statement is UpdateStatement) {
						foreach(Dictionary<string, object> row in table.Rows.Where(r => IsTrue(r, statement.Condition)).ToList())
							SetValues(table, row, statement);
					} else {
						table.Rows.RemoveAll(row => IsTrue(row, statement.Condition));
					}
				}
				Save();
				return new ModificationResult(identities.ToArray());
			}
		}
		static void SetValues(Table table, Dictionary<string, object> row, ModificationStatement statement) {
			for(int i = 0; i < statement.Operands.Count; i++) {
				string name = ((QueryOperand)statement.Operands[i]).ColumnName;
				DBColumn column = table.FindColumn(name);
				if(column == null) throw new SchemaCorrectionNeededException("Column '" + name + "' of table '" + table.Schema.Name + "' not found");
				// Values are stored as given, with no conversion to the column's type and no
				// length limit. SQL Server, by contrast, converts to the column type and rejects
				// text longer than the column allows, such as nvarchar(100).
				row[column.Name] = statement.Parameters[i];
			}
		}
		public string[] GetStorageTablesList() {
			lock(tables) {
				return tables.Keys.ToArray();
			}
		}
		public DBTable[] GetStorageTables(params string[] tables) {
			lock(this.tables) {
				// A name with no table is left out of the result, while
				// MSSqlConnectionProvider.GetStorageTables returns it with no columns, so the two
				// arrays can differ in length.
				return tables.Where(this.tables.ContainsKey).Select(name => this.tables[name].Schema).ToArray();
			}
		}
		void Save() {
			if(filePath == null) return;
			XElement root = new XElement("DataStore");
			foreach(Table table in tables.Values) {
				XElement element = new XElement("Table", new XAttribute("Name", table.Schema.Name), new XAttribute("LastIdentity", table.LastIdentity));
				foreach(DBColumn column in table.Schema.Columns)
					element.Add(new XElement("Column", new XAttribute("Name", column.Name), new XAttribute("Type", column.ColumnType),
						new XAttribute("IsKey", column.IsKey), new XAttribute("IsIdentity", column.IsIdentity)));
				foreach(Dictionary<string, object> row in table.Rows)
					element.Add(new XElement("Row", row.Where(v => v.Value != null).Select(v => new XElement("Value", new XAttribute("Column", v.Key), ToText(v.Value)))));
				root.Add(element);
			}
			new XDocument(root).Save(filePath);
		}
		void Load() {
			foreach(XElement element in XDocument.Load(filePath).Root.Elements("Table")) {
				Table table = new Table((string)element.Attribute("Name"));
				table.LastIdentity = (long)element.Attribute("LastIdentity");
				foreach(XElement columnElement in element.Elements("Column")) {
					DBColumn column = new DBColumn();
					column.Name = (string)columnElement.Attribute("Name");
					column.ColumnType = (DBColumnType)Enum.Parse(typeof(DBColumnType), (string)columnElement.Attribute("Type"));
					column.IsKey = (bool)columnElement.Attribute("IsKey");
					column.IsIdentity = (bool)columnElement.Attribute("IsIdentity");
					table.Schema.Columns.Add(column);
				}
				foreach(XElement rowElement in element.Elements("Row")) {
					Dictionary<string, object> row = table.Schema.Columns.ToDictionary(c => c.Name, c => (object)null, StringComparer.OrdinalIgnoreCase);
					foreach(XElement value in rowElement.Elements("Value")) {
						DBColumn column = table.FindColumn((string)value.Attribute("Column"));
						row[column.Name] = FromText(column.ColumnType, value.Value);
					}
					table.Rows.Add(row);
				}
				tables.Add(table.Schema.Name, table);
			}
		}
		static string ToText(object value) {
			if(value is byte[]) return Convert.ToBase64String((byte[])value);
			if(value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
			if(value is bool) return XmlConvert.ToString((bool)value);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		static object FromText(DBColumnType type, string text) {
			switch(type) {
				case DBColumnType.Boolean: return XmlConvert.ToBoolean(text);
				case DBColumnType.Int32: return int.Parse(text, CultureInfo.InvariantCulture);
				case DBColumnType.Int64: return long.Parse(text, CultureInfo.InvariantCulture);
				case DBColumnType.Double: return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				case DBColumnType.Decimal: return decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
				case DBColumnType.DateTime: return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
				case DBColumnType.Guid: return new Guid(text);
				case DBColumnType.ByteArray: return Convert.FromBase64String(text);
				default: return text;
			}
		}
	}
}
