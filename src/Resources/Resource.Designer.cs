#pragma warning disable 1591

namespace CALSAVIK {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Attribute() {
			}
		}

		public partial class Drawable
		{
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id
		{

			// aapt resource value: 0x7f080069
			public const int downloadButton = 2131230825;

			// aapt resource value: 0x7f080074
			public const int exitButton = 2131230836;

			// aapt resource value: 0x7f080088
			public const int password = 2131230856;

			// aapt resource value: 0x7f08008d
			public const int problem = 2131230861;

			// aapt resource value: 0x7f0800b5
			public const int resultsView = 2131230901;

			// aapt resource value: 0x7f0800ba
			public const int sEmergency = 2131230906;

			// aapt resource value: 0x7f0800b8
			public const int sMobile = 2131230904;

			// aapt resource value: 0x7f0800b6
			public const int sName = 2131230902;

			// aapt resource value: 0x7f08008f
			public const int search = 2131230863;

			// aapt resource value: 0x7f0800b3
			public const int searchBox = 2131230899;

			// aapt resource value: 0x7f0800b4
			public const int searchButton = 2131230900;

			// aapt resource value: 0x7f0800b2
			public const int searchTitle = 2131230898;

			// aapt resource value: 0x7f0800c6
			public const int userName = 2131230918;

			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f040031
			public const int main_layout = 2130968625;
			
			// aapt resource value: 0x7f030039
			public const int searchLayout = 2130968633;
			
			// aapt resource value: 0x7f03003a
			public const int searchLine = 2130968634;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Mipmap
		{
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Mipmap() {
			}
		}
		
		public partial class String {
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style
		{

			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
