namespace DevExpress.Xpo.Generators {
	using System;
	using System.Collections.Generic;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.DB;
	using DevExpress.Xpo.Exceptions;
	using DevExpress.Xpo.Helpers;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Xpo.Metadata.Helpers;
	/// <summary>
	/// Turns a persistent class and its criteria into the statements a store runs: members become
	/// the columns of the class's table, objects become their keys.
	/// </summary>
	public static class StatementGenerator {
		public const string Alias = "N0";
		public static DBTable GetTable(XPClassInfo classInfo) {
			DBTable table = new DBTable(classInfo.TableName);
			foreach(XPMemberInfo member in classInfo.PersistentProperties) {
				DBColumn column = new DBColumn();
				column.Name = member.MappingField;
				column.IsKey = member.IsKey;
				column.IsIdentity = IsIdentity(member);
				column.ColumnType = GetColumnType(member);
				table.Columns.Add(column);
			}
			return table;
		}
		/// <summary>
		/// A generated integer key is filled by the store.
		/// </summary>
		static bool IsIdentity(XPMemberInfo member) {
			DBColumnType type = GetColumnType(member);
			return member.IsKey && member.IsAutoGenerate && (type == DBColumnType.Int32 || type == DBColumnType.Int64);
		}
		/// <summary>
		/// A reference is stored as the key of the object it points to.
		/// </summary>
		public static DBColumnType GetColumnType(XPMemberInfo member) {
			if(member.ReferenceType != null) return GetColumnType(member.ReferenceType.KeyProperty);
			Type type = Nullable.GetUnderlyingType(member.MemberType) ?? member.MemberType;
			if(type.IsEnum) type = Enum.GetUnderlyingType(type);
			if(type == typeof(Guid)) return DBColumnType.Guid;
			if(type == typeof(byte[])) return DBColumnType.ByteArray;
			switch(Type.GetTypeCode(type)) {
				case TypeCode.Boolean: return DBColumnType.Boolean;
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: return DBColumnType.Int32;
				case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: return DBColumnType.Int64;
				case TypeCode.Single: case TypeCode.Double: return DBColumnType.Double;
				case TypeCode.Decimal: return DBColumnType.Decimal;
				case TypeCode.DateTime: return DBColumnType.DateTime;
				default: return DBColumnType.String;
			}
		}
		/// <summary>
		/// A value as its column holds it: an object as its key, an enum as its number, small
		/// numbers widened to the column's type.
		/// </summary>
		public static object ToStoreValue(IPersistentValueExtractor extractor, object value) {
			value = extractor.ExtractPersistentValue(value);
			if(value == null) return null;
			if(value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
			switch(Type.GetTypeCode(value.GetType())) {
				case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: return Convert.ToInt32(value);
				case TypeCode.UInt32: case TypeCode.UInt64: return Convert.ToInt64(value);
				case TypeCode.Single: return Convert.ToDouble(value);
				case TypeCode.Char: return value.ToString();
				default: return value;
			}
		}
		/// <summary>
		/// The column a property path reads: a member of the class, or a reference's key ("Ref!" or
		/// "Ref.Oid"), which stands in the reference's own column.
		/// </summary>
		static string GetColumn(XPClassInfo classInfo, string path) {
			string[] parts = path.TrimEnd('!').Split('.');
			XPMemberInfo member = classInfo.GetMember(parts[0]);
			if(member == null || !member.IsPersistent) throw new PropertyMissingException(classInfo.FullName, path);
			if(parts.Length == 1 || (parts.Length == 2 && member.ReferenceType != null && member.ReferenceType.KeyProperty.Name == parts[1]))
				return member.MappingField;
			throw new NotSupportedException("The store reads no members of referenced objects: " + path);
		}
		/// <summary>
		/// Criteria over the class's members as criteria over its table's columns.
		/// </summary>
		public static CriteriaOperator Translate(XPClassInfo classInfo, IPersistentValueExtractor extractor, CriteriaOperator op) {
			return Rewrite(op, leaf => {
				if(leaf is OperandProperty) return new QueryOperand(GetColumn(classInfo, ((OperandProperty)leaf).PropertyName), Alias);
				if(leaf is OperandValue) return new OperandValue(ToStoreValue(extractor, ((OperandValue)leaf).Value));
				throw new NotSupportedException("The store aggregates no collections: " + leaf);
			});
		}
		static CriteriaOperatorCollection Translate(XPClassInfo classInfo, IPersistentValueExtractor extractor, IEnumerable<CriteriaOperator> operands) {
			CriteriaOperatorCollection result = new CriteriaOperatorCollection();
			if(operands != null)
				foreach(CriteriaOperator operand in operands) result.Add(Translate(classInfo, extractor, operand));
			return result;
		}
		/// <summary>
		/// A copy of the criteria whose leaves (properties, values and aggregates over a collection)
		/// are replaced by what leaf gives for them.
		/// </summary>
		public static CriteriaOperator Rewrite(CriteriaOperator op, Func<CriteriaOperator, CriteriaOperator> leaf) {
			if(ReferenceEquals(op, null)) return null;
			if(op is BinaryOperator) {
				BinaryOperator binary = (BinaryOperator)op;
				return new BinaryOperator(Rewrite(binary.LeftOperand, leaf), Rewrite(binary.RightOperand, leaf), binary.OperatorType);
			}
			if(op is GroupOperator) {
				GroupOperator group = (GroupOperator)op;
				return new GroupOperator(group.OperatorType, group.Operands.ConvertAll(operand => Rewrite(operand, leaf)).ToArray());
			}
			if(op is UnaryOperator) {
				UnaryOperator unary = (UnaryOperator)op;
				return new UnaryOperator(unary.OperatorType, Rewrite(unary.Operand, leaf));
			}
			if(op is InOperator) {
				InOperator inOperator = (InOperator)op;
				return new InOperator(Rewrite(inOperator.LeftOperand, leaf), inOperator.Operands.ConvertAll(operand => Rewrite(operand, leaf)));
			}
			AggregateOperand aggregate = op as AggregateOperand;
			if(!ReferenceEquals(aggregate, null) && aggregate.IsTopLevel)
				return new AggregateOperand(null, Rewrite(aggregate.AggregatedExpression, leaf), aggregate.AggregateType, null);
			return leaf(op);
		}
		/// <summary>
		/// Rows marked deleted are skipped unless selectDeleted.
		/// </summary>
		public static SelectStatement Select(XPClassInfo classInfo, IPersistentValueExtractor extractor, CriteriaOperatorCollection properties, CriteriaOperator criteria, CriteriaOperatorCollection groupProperties, CriteriaOperator groupCriteria, bool selectDeleted, int topSelectedRecords, SortingCollection sorting) {
			SelectStatement statement = new SelectStatement();
			statement.TableName = classInfo.TableName;
			statement.Alias = Alias;
			statement.Operands = Translate(classInfo, extractor, properties);
			if(!selectDeleted && classInfo.GCRecordMember != null)
				criteria = criteria & new OperandProperty(GCRecordField.StaticName).IsNull();
			statement.Condition = Translate(classInfo, extractor, criteria);
			statement.GroupProperties = Translate(classInfo, extractor, groupProperties);
			statement.GroupCondition = Translate(classInfo, extractor, groupCriteria);
			if(sorting != null)
				foreach(SortProperty sort in sorting)
					statement.SortProperties.Add(new SortingColumn(Translate(classInfo, extractor, CriteriaOperator.Parse(sort.PropertyName)), sort.Direction));
			statement.TopSelectedRecords = topSelectedRecords;
			return statement;
		}
		/// <summary>
		/// The members a row loads, in PersistentProperties order: all but the delayed ones that are
		/// not references (a delayed reference loads its key).
		/// </summary>
		public static List<XPMemberInfo> GetLoadedMembers(XPClassInfo classInfo) {
			List<XPMemberInfo> result = new List<XPMemberInfo>();
			foreach(XPMemberInfo member in classInfo.PersistentProperties)
				if(!member.IsDelayed || member.ReferenceType != null) result.Add(member);
			return result;
		}
		public static CriteriaOperatorCollection GetOperands(IEnumerable<XPMemberInfo> members) {
			CriteriaOperatorCollection result = new CriteriaOperatorCollection();
			foreach(XPMemberInfo member in members)
				result.Add(new OperandProperty(member.Name));
			return result;
		}
		static BinaryOperator KeyCondition(XPClassInfo classInfo, IPersistentValueExtractor extractor, object id) {
			return new BinaryOperator(new QueryOperand(classInfo.KeyProperty.MappingField, Alias), new OperandValue(ToStoreValue(extractor, id)), BinaryOperatorType.Equal);
		}
		static T Modification<T>(XPClassInfo classInfo) where T : ModificationStatement, new() {
			T statement = new T();
			statement.TableName = classInfo.TableName;
			statement.Alias = Alias;
			return statement;
		}
		/// <summary>
		/// Every member but an identity key, which the store fills.
		/// </summary>
		public static InsertStatement Insert(XPClassInfo classInfo, IPersistentValueExtractor extractor, object theObject) {
			InsertStatement statement = Modification<InsertStatement>(classInfo);
			foreach(XPMemberInfo member in classInfo.PersistentProperties) {
				if(IsIdentity(member)) {
					statement.IdentityColumn = member.MappingField;
					continue;
				}
				statement.Operands.Add(new QueryOperand(member.MappingField, Alias));
				statement.Parameters.Add(ToStoreValue(extractor, member.GetValue(theObject)));
			}
			return statement;
		}
		/// <summary>
		/// Every member but the key and the delayed ones not read since the object loaded.
		/// </summary>
		public static UpdateStatement Update(XPClassInfo classInfo, IPersistentValueExtractor extractor, object theObject) {
			UpdateStatement statement = Modification<UpdateStatement>(classInfo);
			foreach(XPMemberInfo member in classInfo.PersistentProperties) {
				if(member.IsKey || XPDelayedProperty.IsUnloaded(theObject, member)) continue;
				statement.Operands.Add(new QueryOperand(member.MappingField, Alias));
				statement.Parameters.Add(ToStoreValue(extractor, member.GetValue(theObject)));
			}
			statement.Condition = KeyCondition(classInfo, extractor, classInfo.GetId(theObject));
			return statement;
		}
		public static DeleteStatement Delete(XPClassInfo classInfo, IPersistentValueExtractor extractor, CriteriaOperator criteria) {
			DeleteStatement statement = Modification<DeleteStatement>(classInfo);
			statement.Condition = Translate(classInfo, extractor, criteria);
			return statement;
		}
	}
}
