/*
 * Details items pair a title with one untyped Value. The typed properties on
 * MockInvocationDetailsItem and MockArgumentMatcherItem read and write that same Value slot,
 * casting it with GetValueAs.
 */
namespace Telerik.JustMock.VS.Async.DebugWindow
{
    using System.Collections.Generic;
    using Telerik.JustMock.DebugWindow.Service.Model;

    public abstract class DetailsItem
    {
        public string Title { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// This is a direct cast. It throws InvalidCastException when Value holds another type. A
        /// null Value gives null for reference types and throws NullReferenceException when T is a
        /// value type.
        /// </summary>
        public T GetValueAs<T>()
        {
            return (T)Value;
        }
    }

    public class MockInvocationArgumentDetailsItem : DetailsItem
    {

    }

    public class MockInvocationArgumentItem : DetailsItem
    {
        public string ArgumentType { get; set; }

        public string ArgumentValue { get; set; }
    }

    public class MockArgumentMatcherDetailsItem : DetailsItem
    {

    }

    public class MockInvocationDetailsItem : DetailsItem
    {
        /// <summary>
        /// This property only works when UseCustomTemplate is true. Otherwise the getter returns
        /// null and the setter throws, so set UseCustomTemplate before assigning arguments.
        /// </summary>
        public IEnumerable<MockInvocationArgumentItem> ArgumentDetails
        {
            get
            {
                return UseCustomTemplate
                    ? GetValueAs<IEnumerable<MockInvocationArgumentItem>>()
                    : null;
            }

            set
            {
                if (!UseCustomTemplate)
                {
                    throw new System.InvalidOperationException("Item is not using custome template");
                }

                Value = value;
            }
        }

        public bool UseCustomTemplate { get; set; }
    }

    public class MockArgumentMatcherItem : DetailsItem
    {
        /// <summary>
        /// Both accessors share the base Value, so assigning Matcher replaces whatever Value held
        /// and reading it casts Value back.
        /// </summary>
        public Matcher Matcher
        {
            get
            {
                return GetValueAs<Matcher>();
            }

            set
            {
                Value = value;
            }
        }
    }
}
