// Stand-in for the outside criteria language (DevExpress.Data.Filtering.Helpers): the tokenizer
// and the evaluator that runs criteria over objects through a context descriptor.
using System;
using System.Collections;
using System.IO;

namespace DevExpress.Data.Filtering.Helpers {
	public class EvaluatorProperty {
		public readonly string PropertyPath;
		public EvaluatorProperty(string propertyPath) { PropertyPath = propertyPath; }
	}

	/// <summary>
	/// Tells the evaluator how to read a property, a nested object and a collection of a source.
	/// </summary>
	public abstract class EvaluatorContextDescriptor {
		public abstract object GetPropertyValue(object source, EvaluatorProperty propertyPath);
		public abstract EvaluatorContext GetNestedContext(object source, string propertyPath);
		public abstract IEnumerable GetCollectionContexts(object source, string collectionName);
	}

	public class EvaluatorContext {
		public readonly EvaluatorContextDescriptor Descriptor;
		public readonly object Source;
		public EvaluatorContext(EvaluatorContextDescriptor descriptor, object source) {
			Descriptor = descriptor;
			Source = source;
		}
	}

	/// <summary>
	/// One context per item of the collection.
	/// </summary>
	public class CollectionContexts : IEnumerable {
		readonly EvaluatorContextDescriptor descriptor;
		readonly IEnumerable items;
		public CollectionContexts(EvaluatorContextDescriptor descriptor, IEnumerable items) {
			this.descriptor = descriptor;
			this.items = items;
		}
		public IEnumerator GetEnumerator() {
			foreach(object item in items)
				yield return new EvaluatorContext(descriptor, item);
		}
	}

	public class ExpressionEvaluatorCore {
		readonly bool caseSensitive;
		public ExpressionEvaluatorCore(bool caseSensitive) { this.caseSensitive = caseSensitive; }
		public object Evaluate(EvaluatorContext context, CriteriaOperator op) {
			throw new NotImplementedException();
		}
	}

	public static class LikeData {
		public static string CreateStartsWithPattern(string value) {
			throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Splits criteria text into tokens: CurrentValue holds the operand of a property or literal,
	/// CurrentToken a punctuation mark.
	/// </summary>
	public class CriteriaLexer {
		readonly TextReader reader;
		public CriteriaLexer(TextReader reader) { this.reader = reader; }
		public object CurrentValue;
		public int CurrentToken;
		public bool Advance() {
			throw new NotImplementedException();
		}
	}
}
