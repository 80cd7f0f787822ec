/*
 * Stores values of up to ten declared types in one ordered list by wrapping each in a Container<T>
 * that exposes its value as an untyped Content. Each generic level inherits the Add overloads
 * below it and adds one for its own extra type parameter, so FilteredCollection<int, string>
 * accepts both ints and strings, all appended to the protected Containers list the base
 * constructor creates. Reading goes through the base: the indexer and Get unwrap one value,
 * GetContents yields every value in insertion order, and enumeration yields the wrappers
 * themselves, which is what Remove takes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Renvidex.Tech.General.Containerisation
{
    /// <summary>
    /// Wrapped class that contains a generic instance
    /// </summary>
    public class Container<T> : IContainer<T>, IContainer
    {
        /// <summary>
        /// The untyped view lets the base read and write Content without knowing T; the setter
        /// casts, so assigning a value that cannot be cast to T throws.
        /// </summary>
        object IContainer.Content
        {
            get { return Content; }
            set { Content = (T) value; }
        }

        public T Content { get; set; }
        public Container(T content)
        {
            Content = content;
        }
    }

    /// <summary>
    /// Collection of diffrent types of objects
    /// </summary>
    public class FilteredCollection<T1> : FilteredCollectionBase
    {
        /// <summary>
        /// Each call wraps the item in a new Container, so adding the same value twice gives two
        /// separate entries.
        /// </summary>
        public void Add(T1 item)
        {
            Containers.Add(new Container<T1>(item));
        }
    }

    public class FilteredCollection<T1, T2> : FilteredCollection<T1>
    {
        public void Add(T2 item)
        {
            Containers.Add(new Container<T2>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3> : FilteredCollection<T1, T2>
    {
        public void Add(T3 item)
        {
            Containers.Add(new Container<T3>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4> : FilteredCollection<T1, T2, T3>
    {
        public void Add(T4 item)
        {
            Containers.Add(new Container<T4>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5> : FilteredCollection<T1, T2, T3, T4>
    {
        public void Add(T5 item)
        {
            Containers.Add(new Container<T5>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5, T6> : FilteredCollection<T1, T2, T3, T4, T5>
    {
        public void Add(T6 item)
        {
            Containers.Add(new Container<T6>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5, T6, T7> : FilteredCollection<T1, T2, T3, T4, T5, T6>
    {
        public void Add(T7 item)
        {
            Containers.Add(new Container<T7>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5, T6, T7, T8> : FilteredCollection<T1, T2, T3, T4, T5, T6, T7>
    {
        public void Add(T8 item)
        {
            Containers.Add(new Container<T8>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5, T6, T7, T8, T9> : FilteredCollection<T1, T2, T3, T4, T5, T6, T7, T8>
    {
        public void Add(T9 item)
        {
            Containers.Add(new Container<T9>(item));
        }
    }

    public class FilteredCollection<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> : FilteredCollection<T1, T2, T3, T4, T5, T6, T7, T8, T9>
    {
        public void Add(T10 item)
        {
            Containers.Add(new Container<T10>(item));
        }
    }

    public abstract class FilteredCollectionBase : IEnumerable<IContainer>
    {
        /// <summary>
        /// Read-only; an index outside 0 to Count - 1 throws ArgumentOutOfRangeException from the
        /// list.
        /// </summary>
        public object this[int i] 
        {
            get { return Get(i); }
        }

        public int Count
        {
            get { return Containers.Count; }
        }

        protected List<IContainer> Containers { get; set; }
        protected FilteredCollectionBase()
        {
            Containers = new List<IContainer>();
        }

        /// <summary>
        /// Yields wrappers rather than contents so a caller can hand one back to Remove; changing
        /// the collection mid-enumeration makes the list enumerator throw.
        /// </summary>
        public IEnumerator<IContainer> GetEnumerator()
        {
            return Containers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Container does not override Equals, so only the exact wrapper instance is removed; an
        /// equal value in a different wrapper returns false.
        /// </summary>
        public bool Remove(IContainer container)
        {
            return Containers.Remove(container);
        }

        public object Get(int index)
        {
            return Containers[index].Content;
        }

        /// <summary>
        /// Lazy: values are read as the caller iterates, so changing the collection before
        /// iteration ends throws from the list enumerator.
        /// </summary>
        public IEnumerable<object> GetContents()
        {
            foreach (var container in Containers)
            {
                yield return container.Content;
            }
        }

    }

}
