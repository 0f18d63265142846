/*
 * Checks that separate ViewModelLocator instances hand out the same MainViewModel, so all views
 * share one main view model.
 */
using ADPhotoEditor.ViewModel;
using Xunit;

namespace ADPhotoEditor.Tests
{
    public class StartTests
    {
        [Fact]
        public void LocatorHandsOutOneMainViewModel()
        {
            var locator = new ViewModelLocator();

            Assert.IsType<MainViewModel>(locator.MainVM);
            Assert.Same(locator.MainVM, new ViewModelLocator().MainVM);
        }
    }
}
