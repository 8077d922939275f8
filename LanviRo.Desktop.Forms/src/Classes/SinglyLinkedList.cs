using System.Collections.Generic;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// A node of a SinglyLinkedList: its value and the node after it (null at the end).
    /// </summary>
    public class Node<T>
    {
        internal Node(T nodeValue)
        {
            NodeValue = nodeValue;
        }

        public T NodeValue { get; set; }

        public Node<T> NextNode { get; internal set; }
    }

    /// <summary>
    /// A queue that can also drop any item: Append adds at the end, Decollate takes the first item
    /// off, Remove takes out the first item equal to the one given. Not synchronized; callers
    /// lock.
    /// </summary>
    public class SinglyLinkedList<T> where T : class
    {
        private Node<T> tail;

        public Node<T> Head { get; private set; }

        public int Size { get; private set; }

        public void Append(T value)
        {
            var node = new Node<T>(value);
            if (Head == null)
                Head = node;
            else
                tail.NextNode = node;
            tail = node;
            Size++;
        }

        /// <summary>
        /// Takes the first item off the list; null when the list is empty.
        /// </summary>
        public T Decollate()
        {
            if (Head == null)
                return null;

            Node<T> first = Head;
            Head = first.NextNode;
            if (Head == null)
                tail = null;
            Size--;
            return first.NodeValue;
        }

        /// <summary>
        /// Takes out the first item equal to the value; returns whether one was found.
        /// </summary>
        public bool Remove(T value)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            Node<T> previous = null;
            for (Node<T> node = Head; node != null; node = node.NextNode)
            {
                if (comparer.Equals(node.NodeValue, value))
                {
                    if (previous == null)
                        Head = node.NextNode;
                    else
                        previous.NextNode = node.NextNode;
                    if (node == tail)
                        tail = previous;
                    Size--;
                    return true;
                }
                previous = node;
            }
            return false;
        }
    }
}
