/*
 * Wraps a single call to the Community Toolkit's XCT.Init.
 */
namespace Xamarin.CommunityToolkit.Initializer {
    internal sealed class XCTInitCaller {
        public XCTInitCaller() {
        }
        public void CallInit() {
            global::Xamarin.CommunityToolkit.Helpers.XCT.Init();
        }
    }
}
