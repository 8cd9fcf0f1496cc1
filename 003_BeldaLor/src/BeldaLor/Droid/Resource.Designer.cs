#pragma warning disable 1591

[assembly: global::System.Runtime.Versioning.TargetPlatformAttribute("Android30.0")]
namespace BeldaLor.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
