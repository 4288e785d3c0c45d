/*
 * Contract for a setting with validity and enabled state, a bool-returning Validate, and Save.
 */
using mcfvc.Models.Validation;

namespace modernFVC.Views
{
    public interface ISetting
    {
        bool IsValid { get; }
        bool IsEnabled { get; set; }
        void Save();
        bool Validate();
    }
}
