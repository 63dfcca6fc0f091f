/*
 * A Razor Pages model whose OnGet does nothing, so a GET request renders the page with no data
 * loaded.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace WebApplication1.Views.ABHADetails
{
    public class AbhacreateIndexModel : PageModel
    {
        public void OnGet()
        {
        }
    }
}
