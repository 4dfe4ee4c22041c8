/*
 * Creates one T on first access using double-checked locking, so concurrent first reads share a
 * single instance. The implicit conversion lets a LazyInstance stand wherever a T is expected.
 */
namespace BraleMex.DataAdapter
{
    public class LazyInstance<T> where T : class, new()
    {
        private object syncObj = new object();
        private T innerObj = null;
        public T InnerObject
        {
            get
            {
                if (innerObj == null)
                    lock (syncObj)
                        if (innerObj == null)
                            innerObj = new T();
                return innerObj;
            }
        }
        
        public static implicit operator T(LazyInstance<T> singObj)
        {
            return singObj.InnerObject;
        }

    }
    
}
