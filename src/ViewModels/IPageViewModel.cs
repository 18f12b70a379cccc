namespace Prinotix.ViewModels
{
    /// <summary>
    /// Marks a page that NavigationViewModel.CurrentPageViewModel can show.
    /// </summary>
    interface IPageViewModel
    {
    }
}
