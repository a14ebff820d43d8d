using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// Base of the bindable settings, data items and view models: raises PropertyChanged for the
    /// name it is given.
    /// </summary>
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Turns a property expression such as x => x.Name into the text "Name".
    /// </summary>
    public static class PropertyOf<T>
    {
        public static string Resolve<TProperty>(Expression<Func<T, TProperty>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
