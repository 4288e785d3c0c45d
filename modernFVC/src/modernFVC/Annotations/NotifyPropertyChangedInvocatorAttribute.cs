using System;

namespace modernFVC.Annotations
{
    /// <summary>
    /// Marks the method that raises PropertyChanged; it only informs code tools.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
