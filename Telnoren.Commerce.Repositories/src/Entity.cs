using Telnoren.IoC;

namespace Telnoren.Commerce.Repositories
{
    /// <summary>
    /// Base of the mapped classes. DataContext is the data context of the current request or
    /// scope, not the one the object was loaded from: lazy members read later, objects made by
    /// ObjectContainer were never loaded, and the shop setting is kept for the whole process.
    /// </summary>
    public abstract class Entity
    {
        protected CommerceDataContext DataContext
        {
            get { return ContextContainer.Current.Resolve<DataWriterContext>(); }
        }
    }
}
