/*
 * Contract for an object whose blur effect can be enabled with an int value, or disabled.
 */
namespace modernFVC.Common
{
    public interface IBlurEffected
    {
        public void EnableBlur(int value);
        public void DisableBlur();
    }
}
