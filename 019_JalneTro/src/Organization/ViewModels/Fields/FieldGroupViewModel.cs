/*
 * Titled group of field rows built by FieldUIFactory for one column.
 */
using System.Collections.Generic;

namespace JalneTro.Organization.ViewModels.Fields
{
    public class FieldGroupViewModel
    {
        public string Title { get; set; }

        public List<FieldBaseRowViewModel> Rows { get; set; }
    }
}
