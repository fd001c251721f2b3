using System;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using Xunit;

namespace Tests {
	public class XPWeakReferenceTests {
		[Fact]
		public void KeysRoundTripThroughTheirText() {
			Guid guid = Guid.NewGuid();
			IdList composite = new IdList(new object[] { 7, "it's", guid });
			Assert.Equal("[Int32]'5'", XPWeakReference.KeyToString(5));
			Assert.Equal(5, XPWeakReference.StringToKey(XPWeakReference.KeyToString(5)));
			Assert.Equal(guid, XPWeakReference.StringToKey(XPWeakReference.KeyToString(guid)));
			Assert.Equal("it's", XPWeakReference.StringToKey(XPWeakReference.KeyToString("it's")));
			Assert.Equal(composite, XPWeakReference.StringToKey(XPWeakReference.KeyToString(composite)));
		}

		[Theory]
		[InlineData("'5'")]
		[InlineData("[Int32]")]
		[InlineData("[Int32]'5'[Int32]'6'")]
		[InlineData("[Int32]'5',")]
		public void TextThatBreaksThePairFormatThrows(string text) {
			Assert.Throws<ArgumentException>(() => XPWeakReference.StringToKey(text));
		}
	}
}
