/*
 * A list of key parts that compares by value. Two lists are equal when they have the same count
 * and pairwise equal elements. The hash XORs the element hashes, so it does not depend on element
 * order.
 */
using System;
using System.Collections;
namespace DevExpress.Xpo.Helpers {
	public sealed class IdList : ArrayList, IComparable {
		public IdList() {}
		public IdList(ICollection list) : base(list) {}
		public override bool Equals(object anotherObject) {
			IdList other = anotherObject as IdList;
			if(other == null) 
				return false;
			if(this.Count != other.Count) 
				return false;
			// A null element in this list makes the lists unequal, even when the other list also
			// holds null at that position.
			for(int i = 0; i < this.Count; i++) 
				if(this[i] == null || !this[i].Equals(other[i])) 
					return false;
			return true;
		}
		public override int GetHashCode() {
			int ret = 0;
			foreach(object obj in this) {
				if(obj != null) ret ^= obj.GetHashCode();
			}
			return ret;
		}
		int IComparable.CompareTo(object anotherObject) {
			IdList other = anotherObject as IdList;
			if(anotherObject == null) 
				throw new ArgumentException("Argument is null", "anotherObject");
			
			int ret = 0;
			for(int i = 0; i < this.Count; i++) {
				ret= Comparer.Default.Compare(this[i], other[i]);
				if(ret != 0) break;
			}
			return ret;
		}
	}
}
