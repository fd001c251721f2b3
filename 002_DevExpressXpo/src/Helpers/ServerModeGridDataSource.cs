/*
 * Builds and serves a grouped, summarized and lazily loaded row view of persistent objects for a
 * server-mode grid. When the base cache is constructed it runs one grouped aggregate query through
 * the Session and turns the returned rows into a tree of XpoListSourceGroupInfo nodes, each
 * holding a start index, a row count and its summaries. Later lookups by row index or key walk
 * that tree. The objects cache fetches key columns in chunks into a row-to-key map, then loads
 * objects in batches around the row that was asked for. Disagreement with freshly queried data
 * calls HaraKiri, which fires the reset delegate once and leaves the cache dead.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB.Exceptions;
using System.Collections.Generic;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Data;

namespace DevExpress.Xpo.Helpers {
    /// <summary>
    /// Holds the group tree and the row-to-group logic. Subclasses supply GetRowKey and GetRow, and
    /// may use the protected helpers to build per-group queries.
    /// </summary>
    public abstract class XpoServerModeGridCacheBase {
        public abstract object GetRowKey(Int32 index);
        public abstract object GetRow(Int32 index);
        /// <summary>
        /// Root of the group tree: Level -1, null GroupValue, StartIndex 0, and ChildDataRowCount
        /// equal to the total row count.
        /// </summary>
        protected readonly XpoListSourceGroupInfo TopGroup;
        protected readonly OperandProperty KeyExpression;
        protected readonly Session Session;
        protected readonly XPClassInfo ClassInfo;
        protected readonly CriteriaOperator Filter;
        protected readonly List<XpoServerModeGridSortInfo> SortInfo;
        protected readonly Int32 GroupCount;
        /// <summary>
        /// Reset callback that HaraKiri invokes at most once; a null value is what IsDead reports.
        /// </summary>
        protected HardResetDelegate HaraKiriPull;
        /// <summary>
        /// Built lazily by GetGroupSorting and reused for every key fetch.
        /// </summary>
        SortingCollection inGroupSorting;
        ServerExceptionThrownEventHandler onServerExceptionThrown;
        /// <summary>
        /// Every field is assigned and the handler attached before CreateGroups runs, because the
        /// grouping query reads SortInfo, GroupCount and Filter and may consult the handler through
        /// NeedRethrowException.
        /// </summary>
        private XpoServerModeGridCacheBase(Session session, XPClassInfo ci, CriteriaOperator filter, List<XpoServerModeGridSortInfo> sortInfo, Int32 groupCount, List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo, HardResetDelegate haraKiriPull, ServerExceptionThrownEventHandler serverExceptionThrownEventHandler) {
            ci.CheckAbstractReference();
            this.Session = session;
            this.ClassInfo = ci;
            this.Filter = filter;
            this.SortInfo = sortInfo;
            this.GroupCount = groupCount;
            // Serves as the key filter, the key select column and the tie-breaking sort within
            // groups.
            this.KeyExpression = new OperandProperty(ClassInfo.KeyProperty.Name);
            this.HaraKiriPull = haraKiriPull;
            onServerExceptionThrown += serverExceptionThrownEventHandler;
            TopGroup = CreateGroups(groupsSummaryInfo, totalSummaryInfo);
        }
        /// <summary>
        /// Takes every setting from the data source and wraps src.HaraKiriInvoker as the reset
        /// callback.
        /// </summary>
        protected XpoServerModeGridCacheBase(XpoServerModeGridDataSourceBase src, ServerExceptionThrownEventHandler serverExceptionThrownEventHandler) : this(src.Session, src.ClassInfo, src.FullCriteria, src.SortInfo, src.GroupCount, src.SummaryInfo, src.TotalSummaryInfo, new HardResetDelegate(src.HaraKiriInvoker), serverExceptionThrownEventHandler) { }
        /// <summary>
        /// Flattens group and total summaries into the aggregate columns the server must return.
        /// Avg becomes a Count and a Sum of its expression so it can be recombined across rows:
        /// partial sums 10 and 20 with counts 4 and 6 give 30/10 = 3, which an average of averages
        /// would not. Repeated descriptors are left for the caller to remove.
        /// </summary>
        static IEnumerable<AggregateFieldDescriptor> PrepareAggregateDescriptors(List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo) {
            List<XpoServerModeGridAggregateItem> list = new List<XpoServerModeGridAggregateItem>();
            list.AddRange(groupsSummaryInfo);
            list.AddRange(totalSummaryInfo);
            List<AggregateFieldDescriptor> result = new List<AggregateFieldDescriptor>();
            foreach(XpoServerModeGridAggregateItem i in list) {
                // A Count with no expression needs no extra column, since the group query always
                // selects a row count; any other aggregate without an expression throws.
                if(object.ReferenceEquals(i.Expression, null)) {
                    if(i.AggregateType != Aggregate.Count) {
                        throw new ArgumentException(i.AggregateType.ToString() + "(*) is invalid");
                    }
                } else switch(i.AggregateType) {
                    default:
                        throw new ArgumentException(i.AggregateType.ToString() + "(" + CriteriaOperator.ToString(i.Expression) + ") is invalid (unexpected)");
                    case Aggregate.Count:
                    case Aggregate.Sum:
                    case Aggregate.Min:
                    case Aggregate.Max:
                        result.Add(new AggregateFieldDescriptor(i.Expression, i.AggregateType));
                        break;
                    case Aggregate.Avg:
                        result.Add(new AggregateFieldDescriptor(i.Expression, Aggregate.Count));
                        result.Add(new AggregateFieldDescriptor(i.Expression, Aggregate.Sum));
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Selects the first GroupCount sort expressions, a row count, and one column for each
        /// distinct aggregate, grouped and sorted by those expressions. With GroupCount 2,
        /// Sum(Price) and Avg(Price), the columns are 0 and 1 for the groups, 2 for Count, 3 for
        /// Sum(Price) and 4 for Count(Price); the Sum that Avg adds matches the existing column 3
        /// and is skipped.
        /// </summary>
        private XpoListSourceGroupInfo CreateGroups(List<XpoServerModeGridAggregateItem> groupsSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummaryInfo) {
            CriteriaOperatorCollection properties = new CriteriaOperatorCollection();
            CriteriaOperatorCollection groupProperties = new CriteriaOperatorCollection();
            SortingCollection sortings = new SortingCollection();
            for(int i = 0; i < this.GroupCount; i++) {
                XpoServerModeGridSortInfo inf = SortInfo[i];
                properties.Add(inf.Expression);
                groupProperties.Add(inf.Expression);
                sortings.Add(new SortProperty(CriteriaOperator.ToString(inf.Expression), inf.Direction));
            }
            // The count column always sits directly after the GroupCount group columns.
            int countIndex = properties.Count;
            properties.Add(new AggregateOperand((string)null, (string)null, Aggregate.Count, null));
            // Maps each aggregate descriptor to its column index; the value equality of
            // AggregateFieldDescriptor merges duplicates.
            Dictionary<AggregateFieldDescriptor, int> aggregateIndexes = new Dictionary<AggregateFieldDescriptor, int>();
            foreach(AggregateFieldDescriptor ad in PrepareAggregateDescriptors(groupsSummaryInfo, totalSummaryInfo)) {
                if(!aggregateIndexes.ContainsKey(ad)) {
                    aggregateIndexes.Add(ad, properties.Count);
                    properties.Add(new AggregateOperand((OperandProperty)null, ad.Expression, ad.AggregateType, null));
                }
            }
            IList data;
            try {
                data = Session.SelectData(ClassInfo, properties, Filter, groupProperties, null, false, 0, sortings);
            } catch(Exception e) {
                // When the handler does not ask for a rethrow, an empty result yields a tree with
                // zero rows.
                if(NeedRethrowException(e))
                    throw;
                data = new object[0];
            }
            XpoListSourceGroupInfo result = new XpoListSourceGroupInfo();
            int currentGroupIndex = 0;
            int dataFetchedSoFar = 0;
            Fill(result, -1, GroupCount, ref currentGroupIndex, ref dataFetchedSoFar, data, countIndex, aggregateIndexes, groupsSummaryInfo, totalSummaryInfo);
            return result;
        }
        /// <summary>
        /// Recursively consumes the sorted rows in order. currentGroupIndex points at the next
        /// unread row and currentTopRecord is the running row offset. Each deepest-level group
        /// takes exactly one row and that row's count. Rows (A,x,3), (A,y,2), (B,x,5) give group A
        /// at StartIndex 0 with 5 rows, whose children hold 3 and 2, then group B at StartIndex 5
        /// with 5 rows; the root gets 10.
        /// </summary>
        void Fill(XpoListSourceGroupInfo  currentGroup, int currentDepth, int groupsCount, ref int currentGroupIndex, ref int currentTopRecord, IList data, int countIndex, Dictionary<AggregateFieldDescriptor, int> aggregateIndexes, List<XpoServerModeGridAggregateItem> groupSummaryInfo, List<XpoServerModeGridAggregateItem> totalSummayInfo) {
            currentGroup.StartIndex = currentTopRecord;
            currentGroup.Level = currentDepth;
            currentGroup.StartIndex = currentTopRecord;
            if(currentDepth < 0) {
                currentGroup.GroupValue = null;
            } else {
                // The group value is read from this level's column of the group's first row.
                object groupValueFromDb = ((object[])data[currentGroupIndex])[currentDepth];
                // When set, the selected value is a key, so the group shows the object loaded for
                // it.
                if(SortInfo[currentDepth].SubstituteKeyWithObjectClassInfo != null) {
                    groupValueFromDb = Session.GetObjectByKey(SortInfo[currentDepth].SubstituteKeyWithObjectClassInfo, groupValueFromDb);
                }
                currentGroup.GroupValue = groupValueFromDb;
            }
            int childrenGroupsDepth = currentDepth + 1;
            currentGroup.ChildrenGroups = new List<ListSourceGroupInfo>();
            // First row of this group's window, used for the same-group test and for the
            // aggregates.
            int currGroupBegin = currentGroupIndex;
            // Reached when there are no rows at all, or none remain.
            if(currentGroupIndex >= data.Count) {
                currentGroup.ChildDataRowCount = 0;
            } else while(childrenGroupsDepth == groupsCount || (currentGroupIndex < data.Count && (currentGroup.ChildrenGroups.Count == 0 || currentDepth < 0 || IsSameGroup((IList)data[currGroupBegin], (IList)data[currentGroupIndex], currentDepth)))) {
                    if(childrenGroupsDepth == groupsCount) {
                        // The count column of the single row for this group gives the number of
                        // data rows under it.
                        currentGroup.ChildDataRowCount = (Int32)(((object[])data[currentGroupIndex])[countIndex]);
                        currentTopRecord += currentGroup.ChildDataRowCount;
                        ++currentGroupIndex;
                        break;
                    }
                    XpoListSourceGroupInfo childGroup = new XpoListSourceGroupInfo();
                    Fill(childGroup, childrenGroupsDepth, groupsCount, ref currentGroupIndex, ref currentTopRecord, data, countIndex, aggregateIndexes, groupSummaryInfo, totalSummayInfo);
                    // A parent's row count is the sum of its children's counts.
                    currentGroup.ChildDataRowCount += childGroup.ChildDataRowCount;
                    currentGroup.ChildrenGroups.Add(childGroup);
                }
            // The window [currGroupBegin, currentGroupIndex) holds exactly the rows consumed by
            // this group.
            FillAggregates((Dictionary<object, object>)currentGroup.Summary, currentGroup, data, currGroupBegin, currentGroupIndex, aggregateIndexes, groupSummaryInfo);
            if(currentDepth < 0) {
                // Only the root gets total summaries, computed over all rows.
                FillAggregates(currentGroup.TotalSummary, currentGroup, data, currGroupBegin, currentGroupIndex, aggregateIndexes, totalSummayInfo);
            }
        }
        /// <summary>
        /// Compares the columns from currentDepth down to 0, so two rows match only when every
        /// enclosing group agrees as well.
        /// </summary>
        static bool IsSameGroup(IList row1, IList row2, int currentDepth) {
            for(int d = currentDepth; d >= 0; d--) {
                if(!IsValuesEqual(row1[d], row2[d])) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A Count with no expression takes the group's row count directly. Every other item is
        /// evaluated as an expression over the window's rows, with columns addressed by index. The
        /// window copy is built once per group. An evaluation exception is stored as the
        /// exception's text in place of a value. Keys must be distinct, since Dictionary.Add throws
        /// on a repeat.
        /// </summary>
        static void FillAggregates(Dictionary<object, object> destinaion, XpoListSourceGroupInfo currentGroup, IList data, int windowStart, int nextWindowStart, Dictionary<AggregateFieldDescriptor, int> aggregateIndexes, List<XpoServerModeGridAggregateItem> summaryInfo) {
            if(summaryInfo.Count == 0) {
                return;
            }
            ArrayList groupData = null;
            foreach(XpoServerModeGridAggregateItem si in summaryInfo) {
                if(object.ReferenceEquals(si.Expression, null)) {
                    destinaion.Add(si.Key, currentGroup.ChildDataRowCount);
                } else {
                    if(groupData == null) {
                        groupData = new ArrayList();
                        for(int i = windowStart; i < nextWindowStart; i++) {
                            groupData.Add(data[i]);
                        }
                    }
                    ExpressionEvaluatorCore evaluator = new ExpressionEvaluatorCore(true);
                    CriteriaOperator op = BuildAggregateEvaluationExpression(si, aggregateIndexes);
                    object aggregatedValue;
                    try {
                        aggregatedValue = evaluator.Evaluate(new EvaluatorContext(new AggregateEvaluatorContextDescriptor(), groupData), op);
                    } catch(Exception e) {
                        aggregatedValue = e.ToString();
                    }
                    destinaion.Add(si.Key, aggregatedValue);
                }
            }
        }
        /// <summary>
        /// Recombines the per-row partial aggregates: Sum of sums, Min of mins, Max of maxes, and
        /// Sum of counts for Count. Avg is the summed sums divided by the summed counts.
        /// </summary>
        static CriteriaOperator BuildAggregateEvaluationExpression(XpoServerModeGridAggregateItem si, Dictionary<AggregateFieldDescriptor, int> aggregateIndexes) {
            switch(si.AggregateType) {
                case Aggregate.Avg:
                    return new OperandProperty("VirtualRoot")[null].Sum(BuildPropertyForAggregate(aggregateIndexes, Aggregate.Sum, si.Expression)) / new OperandProperty("VirtualRoot")[null].Sum(BuildPropertyForAggregate(aggregateIndexes, Aggregate.Count, si.Expression));
                case Aggregate.Count:
                    return new AggregateOperand(new OperandProperty("VirtualRoot"), BuildPropertyForAggregate(aggregateIndexes, si.AggregateType, si.Expression), Aggregate.Sum, null);
                case Aggregate.Sum:
                case Aggregate.Min:
                case Aggregate.Max:
                    return new AggregateOperand(new OperandProperty("VirtualRoot"), BuildPropertyForAggregate(aggregateIndexes, si.AggregateType, si.Expression), si.AggregateType, null);
                default:
                    throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Names the property after the descriptor's column index, such as "3", which
        /// AggregateEvaluatorContextDescriptor parses back into an array index.
        /// </summary>
        static OperandProperty BuildPropertyForAggregate(Dictionary<AggregateFieldDescriptor, int> aggregateIndexes, Aggregate agg, CriteriaOperator expression) {
            return new OperandProperty(aggregateIndexes[new AggregateFieldDescriptor(expression, agg)].ToString());
        }
        public Dictionary<object, object> GetTotalSummary() {
            return TopGroup.TotalSummary;
        }
        /// <summary>
        /// A null parent returns the top-level groups.
        /// </summary>
        public List<ListSourceGroupInfo> GetGroupInfo(ListSourceGroupInfo parentGroup) {
            if(parentGroup == null) return TopGroup.ChildrenGroups;
            return ((XpoListSourceGroupInfo)parentGroup).ChildrenGroups;
        }
        /// <summary>
        /// Total number of data rows, taken from the root group.
        /// </summary>
        public int Count {
            get {
                return TopGroup.ChildDataRowCount;
            }
        }

        /// <summary>
        /// Uses object.Equals, so two nulls match and boxed values compare by value.
        /// </summary>
        public static bool IsValuesEqual(object a, object b) {
            return object.Equals(a, b);
        }
        public XpoListSourceGroupInfo GetGroupByGroupValues(params object[] values) {
            return GetGroupByGroupValues(values, 0, TopGroup);
        }
        /// <summary>
        /// Descends one level per value, scanning the children linearly for the first match. It
        /// returns null when a level has no match, and returns the group reached so far when there
        /// are fewer values than levels; an empty array yields TopGroup.
        /// </summary>
        static XpoListSourceGroupInfo GetGroupByGroupValues(object[] values, int currentPosInValues, XpoListSourceGroupInfo currentGi) {
            if(values.Length <= currentPosInValues) return currentGi;
            object val1 = values[currentPosInValues];
            foreach(XpoListSourceGroupInfo child in currentGi.ChildrenGroups) {
                if(IsValuesEqual(val1, child.GroupValue)) {
                    return GetGroupByGroupValues(values, currentPosInValues + 1, child);
                }
            }
            return null;
        }
        /// <summary>
        /// Without grouping and with fewer than 100000 rows, the whole list is scanned. Otherwise
        /// one row of group values is queried for the key under the current filter, its group is
        /// found, and only that group's range is scanned. A miss after that query means the tree no
        /// longer fits the server, so the cache is reset.
        /// </summary>
        public virtual int GetRowIndexByKey(object key) {
            XpoListSourceGroupInfo gi;
            bool needKill = false;
            if(this.GroupCount == 0 && this.TopGroup.ChildDataRowCount < 100000) {
                gi = this.TopGroup;
            } else {
                CriteriaOperatorCollection properties = new CriteriaOperatorCollection();
                for(int i = 0; i < this.GroupCount; i++) {
                    properties.Add(this.SortInfo[i].Expression);
                }
                // With no grouping the select list would otherwise be empty, so the key column is
                // selected.
                if(this.GroupCount == 0) properties.Add(this.KeyExpression);
                CriteriaOperator filter = KeyExpression;
                if(key == null)
                    filter = filter.IsNull();
                else
                    filter = filter == new OperandValue(key);
                // Restricting to the grid filter makes a key outside the view return no row, and
                // so -1.
                filter = filter & this.Filter;
                IList data;
                try {
                    // Only the first matching row is requested.
                    data = this.Session.SelectData(this.ClassInfo, properties, filter, false, 1, null);
                } catch(Exception e) {
                    if(NeedRethrowException(e))
                        throw;
                    return -1;
                }
                if(data.Count == 0) {
                    return -1;
                }
                // From here on, a failed lookup shows that the tree disagrees with the database.
                needKill = true;
                if(this.GroupCount == 0) {
                    gi = this.TopGroup;
                } else {
                    // A selected group value is a key; as in Fill, it is replaced by the referenced object.
                    for(int i = 0; i < this.GroupCount; i++) {
                        if(this.SortInfo[i].SubstituteKeyWithObjectClassInfo != null)
                            ((object[])data[0])[i] = this.Session.GetObjectByKey(this.SortInfo[i].SubstituteKeyWithObjectClassInfo, ((object[])data[0])[i]);
                    }
                    // A null result means the key's group values match no group in the tree.
                    gi = GetGroupByGroupValues((object[])data[0]);
                    if(gi == null) {
                        this.HaraKiri();
                        return -1;
                    }
                }
            }
            // Each GetRowKey call may query the server; the scan stays within the group's range,
            // from StartIndex up to but not including StartIndex plus ChildDataRowCount.
            for(int skip = gi.StartIndex; skip < gi.StartIndex + gi.ChildDataRowCount; skip++) {
                if(XpoServerModeGridCacheBase.IsValuesEqual(key, this.GetRowKey(skip))) {
                    return skip;
                }
            }
            if(needKill) this.HaraKiri();
            return -1;
        }
        public bool IsDead {
            get {
                return HaraKiriPull == null;
            }
        }
        /// <summary>
        /// The field is cleared before the callback runs, so a reentrant or later call finds null
        /// and the callback fires at most once.
        /// </summary>
        public void HaraKiri() {
            HardResetDelegate dele = HaraKiriPull;
            HaraKiriPull = null;
            if(dele != null) { dele(); }
        }
        /// <summary>
        /// Returns the path from TopGroup down to the deepest group whose range contains the row,
        /// with TopGroup first.
        /// </summary>
        protected List<XpoListSourceGroupInfo> GetGroupsForRow(Int32 index) {
            List<XpoListSourceGroupInfo> result = new List<XpoListSourceGroupInfo>();
            FillGroupsForRow(index, result, TopGroup);
            return result;
        }
        static void FillGroupsForRow(int targetIndex, List<XpoListSourceGroupInfo> result, XpoListSourceGroupInfo  currentGroup) {
            result.Add(currentGroup);
            if(currentGroup.ChildrenGroups == null || currentGroup.ChildrenGroups.Count == 0) {
                return;
            }
            foreach(XpoListSourceGroupInfo child in currentGroup.ChildrenGroups) {
                // A child contains the row when StartIndex <= index < StartIndex +
                // ChildDataRowCount.
                if(child.StartIndex <= targetIndex && child.ChildDataRowCount + child.StartIndex > targetIndex) {
                    FillGroupsForRow(targetIndex, result, child);
                    return;
                }
            }
            // Thrown when no child range holds the index, for example an index at or beyond Count.
            throw new InvalidOperationException("internal error: can't find group for row");
        }
        /// <summary>
        /// groups[0] is the root, so groups[i] pairs with SortInfo[i - 1]. The path root, A, x
        /// yields expression0 = A and expression1 = x. A null group value becomes IsNull, and a
        /// path holding only the root yields null criteria.
        /// </summary>
        protected CriteriaOperator BuildGroupCriteria(List<XpoListSourceGroupInfo> groups) {
            CriteriaOperator groupCriteria = null;
            for(Int32 i = 1; i < groups.Count; i++) {
                object groupValue = groups[i].GroupValue;
                CriteriaOperator op = SortInfo[i - 1].Expression;
                if(groupValue == null) {
                    op = op.IsNull();
                } else {
                    op = op == new OperandValue(groupValue);
                }
                groupCriteria = groupCriteria & op;
            }
            return groupCriteria;
        }
        protected SortingCollection GetGroupSorting() {
            if(inGroupSorting == null) {
                inGroupSorting = BuildInGroupSorting();
            }
            return inGroupSorting;
        }
        /// <summary>
        /// Sorts by the sort expressions after the grouping ones. The key is appended ascending
        /// when it is not already among them, so that rows with equal sort values keep the same
        /// positions between queries.
        /// </summary>
        SortingCollection BuildInGroupSorting() {
            bool keyExists = false;
            SortingCollection result = new SortingCollection();
            for(int i = GroupCount; i < SortInfo.Count; i++) {
                XpoServerModeGridSortInfo inf = SortInfo[i];
                if(object.Equals(KeyExpression, inf.Expression)) keyExists = true;
                result.Add(new SortProperty(CriteriaOperator.ToString(inf.Expression), inf.Direction));
            }
            if(!keyExists)
                result.Add(new SortProperty(CriteriaOperator.ToString(KeyExpression), DevExpress.Xpo.DB.SortingDirection.Ascending));
            return result;
        }
        /// <summary>
        /// Lets the handlers decide through ea.Action. Callers that do not rethrow fall back to
        /// empty data, -1, null or a reset.
        /// </summary>
        protected bool NeedRethrowException(Exception e) {
            ServerExceptionThrownEventArgs ea = new ServerExceptionThrownEventArgs(e);
            if(onServerExceptionThrown != null) onServerExceptionThrown(this, ea);
            return ea.Action == ServerExceptionThrownAction.Rethrow;
        }
        event ServerExceptionThrownEventHandler ServerExceptionThrown {
            add { onServerExceptionThrown += value; }
            remove { onServerExceptionThrown -= value; }
        }
        /// <summary>
        /// Value-equal pair of expression and aggregate type, so repeated requests share one
        /// column. GetHashCode needs a non-null Expression, which PrepareAggregateDescriptors
        /// guarantees.
        /// </summary>
        class AggregateFieldDescriptor {
            public readonly CriteriaOperator Expression;
            public readonly Aggregate AggregateType;
            public AggregateFieldDescriptor(CriteriaOperator expression, Aggregate aggregateType) {
                Expression = expression;
                AggregateType = aggregateType;
            }
            public override bool Equals(object obj) {
                AggregateFieldDescriptor o = obj as AggregateFieldDescriptor;
                if(object.ReferenceEquals(o, null)) return false;
                return object.Equals(Expression, o.Expression) && this.AggregateType == o.AggregateType;
            }
            public override int GetHashCode() {
                return Expression.GetHashCode() ^ AggregateType.GetHashCode();
            }
        }
        /// <summary>
        /// Evaluates expressions over object[] rows. The collection name is ignored, so
        /// "VirtualRoot" iterates the supplied rows, and a property path such as "4" reads element
        /// 4.
        /// </summary>
        class AggregateEvaluatorContextDescriptor : EvaluatorContextDescriptor {
            public override IEnumerable GetCollectionContexts(object source, string collectionName) {
                return new CollectionContexts(this, (IEnumerable)source);
            }
            public override EvaluatorContext GetNestedContext(object source, string propertyPath) {
                return new EvaluatorContext(this, source);
            }
            public override object GetPropertyValue(object source, EvaluatorProperty propertyPath) {
                object[] arr = (object[])source;
                return arr[int.Parse(propertyPath.PropertyPath)];
            }
        }
    }
    /// <summary>
    /// Resolves row indexes to keys through a growing map and loads the objects in batches around
    /// the rows that are asked for.
    /// </summary>
    public class XpoServerModeGridObjectsCache : XpoServerModeGridCacheBase {
        public XpoServerModeGridObjectsCache(XpoServerModeGridDataSourceBase src, ServerExceptionThrownEventHandler serverExceptionThrownEventHandler) : base(src, serverExceptionThrownEventHandler) { }
        /// <summary>
        /// Keeps references to the 16 most recently loaded XPCollection instances.
        /// </summary>
        ArrayList AntiGcKeeper = new ArrayList();
        /// <summary>
        /// Grid row index to key. Entries are added as chunks arrive and are never removed.
        /// </summary>
        Dictionary<int, object> RowIndexToKeyMap = new Dictionary<int, object>();
        /// <summary>
        /// On a map miss, fetches the keys of the row's deepest group in the in-group order. Groups
        /// under 12345 rows are fetched whole. In larger groups, a row within 2000 of the start
        /// fetches the first 2048 keys, and a row near the end fetches the last 2048 in reverse.
        /// With StartIndex 0, 50000 rows and index 49500, result i maps to 49999 - i and covers
        /// 47952 to 49999. Rows in the middle fetch the whole group.
        /// </summary>
        public override object GetRowKey(Int32 index) {
            if(RowIndexToKeyMap.ContainsKey(index)) {
                return RowIndexToKeyMap[index];
            }
            if(this.IsDead) return null;
            List<XpoListSourceGroupInfo> groups = this.GetGroupsForRow(index);
            CriteriaOperator filter = this.Filter & this.BuildGroupCriteria(groups);
            XpoListSourceGroupInfo lastGroup = groups[groups.Count - 1];
            int fetchCount = 0;
            int fetchResultSize = lastGroup.ChildDataRowCount;
            int indexCoefficient = 1;
            int indexOffset = lastGroup.StartIndex;
            if(lastGroup.ChildDataRowCount >= 12345) {
                if(index - lastGroup.StartIndex < 2000) {
                    fetchCount = fetchResultSize = 2048;
                } else if(lastGroup.StartIndex + lastGroup.ChildDataRowCount - index < 2000) {
                    indexCoefficient = -1;
                    fetchCount = fetchResultSize = 2048;
                    indexOffset = lastGroup.StartIndex + lastGroup.ChildDataRowCount - 1;
                }
            }
            CriteriaOperatorCollection properties = new CriteriaOperatorCollection();
            properties.Add(KeyExpression);
            SortingCollection gs = this.GetGroupSorting();
            if(indexCoefficient < 0) gs = ReverseSorting(gs);
            IList data;
            try {
                data = this.Session.SelectData(ClassInfo, properties, filter, false, fetchCount, gs);
            } catch(Exception e) {
                if(NeedRethrowException(e))
                    throw;
                this.HaraKiri();
                return null;
            }
            // A result size that differs from the expected size means the group changed on the
            // server.
            if(data.Count != fetchResultSize) {
                this.HaraKiri();
                return null;
            }
            // Rebuilds the map with enough capacity when a batch is more than twice its current
            // size.
            if(data.Count > RowIndexToKeyMap.Count * 2) {
                Dictionary<int, object> newMap = new Dictionary<int, object>(data.Count + RowIndexToKeyMap.Count);
                foreach(KeyValuePair<int, object> pair in RowIndexToKeyMap) {
                    newMap.Add(pair.Key, pair.Value);
                }
                RowIndexToKeyMap = newMap;
            }
            for(int i = 0; i < data.Count; ++i) {
                object key = ((IList)(data[i]))[0];
                int actualIndex = i * indexCoefficient + indexOffset;
                // An index already known with a different key means the row order has shifted, so
                // the cache is reset.
                if(RowIndexToKeyMap.ContainsKey(actualIndex)) {
                    if(!IsValuesEqual(key, RowIndexToKeyMap[actualIndex])) {
                        this.HaraKiri();
                        return null;
                    }
                    continue;
                }
                RowIndexToKeyMap.Add(actualIndex, key);
            }
            // The chosen window always covers index, so the entry exists after a successful fetch.
            return RowIndexToKeyMap[index];
        }
        /// <summary>
        /// Keeps each property name and flips its direction, so a Top query returns the group's
        /// tail.
        /// </summary>
        SortingCollection ReverseSorting(SortingCollection directSorting) {
            SortingCollection revSorting = new SortingCollection();
            foreach(SortProperty id in directSorting) {
                revSorting.Add(new SortProperty(id.PropertyName, id.Direction == SortingDirection.Ascending ? SortingDirection.Descending : SortingDirection.Ascending));
            }
            return revSorting;
        }
        /// <summary>
        /// Tries the already loaded object first. Otherwise it loads a batch around the row and
        /// retries, and resets the cache if the object is still missing.
        /// </summary>
        public override object GetRow(Int32 index) {
            object key = this.GetRowKey(index);
            if(key == null) return null;
            object rv = this.Session.GetLoadedObjectByKey(this.ClassInfo, key);
            if(rv != null) return rv;
            LoadObjectsAround(index);
            rv = this.Session.GetLoadedObjectByKey(this.ClassInfo, key);
            if(rv != null) return rv;
            this.HaraKiri();
            return null;
        }
        /// <summary>
        /// Gathers keys whose objects are not yet loaded, first forward from index through index +
        /// 127, then backward down to index - 127. Only rows already in the map are considered, so
        /// forward rows take priority. The count is capped by XpoDefault.GetTerminalInSize, first
        /// on 128 and then on the collected count.
        /// </summary>
        List<OperandValue> GetNonFetchedKeysAround(int index) {
            List<OperandValue> result = new List<OperandValue>();
            int fetchLimit = XpoDefault.GetTerminalInSize(128);
            for(int i = index; i < index + 128 && result.Count < fetchLimit; ++i) {
                if(RowIndexToKeyMap.ContainsKey(i)) {
                    object key = RowIndexToKeyMap[i];
                    if(this.Session.GetLoadedObjectByKey(this.ClassInfo, key) == null) {
                        result.Add(new OperandValue(key));
                    }
                }
            }
            for(int i = index - 1; i > index - 128 && result.Count < fetchLimit; --i) {
                if(RowIndexToKeyMap.ContainsKey(i)) {
                    object key = RowIndexToKeyMap[i];
                    if(this.Session.GetLoadedObjectByKey(this.ClassInfo, key) == null) {
                        result.Add(new OperandValue(key));
                    }
                }
            }
            fetchLimit = XpoDefault.GetTerminalInSize(result.Count);
            if(result.Count > fetchLimit) result.RemoveRange(fetchLimit, result.Count - fetchLimit);
            return result;
        }
        /// <summary>
        /// Loads the keys with an In criteria on the key property, counting deleted-marked objects
        /// too. A count that differs from the number of keys means some rows vanished, which
        /// triggers a reset.
        /// </summary>
        protected void LoadObjectsAround(int index) {
            ICollection keysToFetch = GetNonFetchedKeysAround(index);
            XPCollection col = new XPCollection(Session, ClassInfo, new InOperator(KeyExpression, keysToFetch));
            col.SelectDeleted = true;
            if(col.Count != keysToFetch.Count) {
                HaraKiri();
                return;
            }
            AntiGcKeeper.Add(col);
            if(AntiGcKeeper.Count > 16) {
                AntiGcKeeper.RemoveAt(0);
            }
        }
        /// <summary>
        /// Checks up to 7778 cached entries, in dictionary order rather than row order, before
        /// falling back to the query-based lookup.
        /// </summary>
        public override int GetRowIndexByKey(object key) {
            int counter = 0;
            foreach(KeyValuePair<int, object> pair in RowIndexToKeyMap) {
                if(XpoServerModeGridCacheBase.IsValuesEqual(key, pair.Value))
                    return pair.Key;
                if(++counter > 7777)
                    break;
            }
            return base.GetRowIndexByKey(key);
        }
    }

    /// <summary>
    /// Index-based enumerator over an IList. Reset sets the index to -1 so the first MoveNext lands
    /// on 0.
    /// </summary>
    class XpoServerModeEnumerator: IEnumerator {
        int i;
        IList list;
        public XpoServerModeEnumerator(IList list) {
            this.list = list;
            Reset();
        }
        public object Current { get { return list[i]; } }
        public bool MoveNext() {
            ++i;
            return i < list.Count;
        }
        public void Reset() {
            i = -1;
        }
    }

    /// <summary>
    /// Runs delegates through a Windows Forms Control that is created on first use. Reading Handle
    /// forces the handle to be created on the calling thread. Any failure there surfaces as a
    /// LockingException.
    /// </summary>
    public class DeferredInvoker {
        ISynchronizeInvoke ctrl;
        protected ISynchronizeInvoke GetInvoke() {
            if(ctrl == null) {
                try {
                    System.Windows.Forms.Control result = new System.Windows.Forms.Control();
                    Object dummy = result.Handle;
                    ctrl = result;
                } catch {
                    throw new LockingException();
                }
            }
            return ctrl;
        }
        /// <summary>
        /// Control.Invoke blocks until the delegate finishes on the control's thread, and no
        /// arguments are passed.
        /// </summary>
        public void DeferInvoke(Delegate method) {
            GetInvoke().Invoke(method, null);
        }
    }
}
