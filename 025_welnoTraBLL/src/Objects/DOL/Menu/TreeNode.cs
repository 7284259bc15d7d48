using System;
using System.Collections.Generic;
using System.Linq;

namespace welnoTra.BLL.Objects.DOL.Menu
{
    /// <summary>
    /// Ordered tree node. The moves are called on the parent of the node being moved; the tree's
    /// root is a hidden node whose children are the top-level entries.
    /// </summary>
    public class TreeNode<T>
    {
        public TreeNode(T value)
        {
            Value = value;
            Children = new List<TreeNode<T>>();
        }

        public T Value { get; private set; }

        public TreeNode<T> Parent { get; private set; }

        public List<TreeNode<T>> Children { get; private set; }

        /// <summary>
        /// The child before this one under the same parent, or null for a first child or the root.
        /// </summary>
        public TreeNode<T> PreviousSibling
        {
            get
            {
                if (Parent == null)
                {
                    return null;
                }
                var index = Parent.Children.IndexOf(this);
                return index > 0 ? Parent.Children[index - 1] : null;
            }
        }

        /// <summary>
        /// Appends the value as the last child and returns its new node.
        /// </summary>
        public TreeNode<T> AddChild(T value)
        {
            var node = new TreeNode<T>(value) { Parent = this };
            Children.Add(node);
            return node;
        }

        public void Remove(TreeNode<T> child)
        {
            if (Children.Remove(child))
            {
                child.Parent = null;
            }
        }

        /// <summary>
        /// Swaps the child with the one before it.
        /// </summary>
        public void MoveUp(TreeNode<T> child)
        {
            var index = Children.IndexOf(child);
            if (index > 0)
            {
                Children[index] = Children[index - 1];
                Children[index - 1] = child;
            }
        }

        /// <summary>
        /// Swaps the child with the one after it.
        /// </summary>
        public void MoveDown(TreeNode<T> child)
        {
            var index = Children.IndexOf(child);
            if (index >= 0 && index < Children.Count - 1)
            {
                Children[index] = Children[index + 1];
                Children[index + 1] = child;
            }
        }

        /// <summary>
        /// Makes the child the last child of the sibling before it.
        /// </summary>
        public void MoveRight(TreeNode<T> child)
        {
            var index = Children.IndexOf(child);
            if (index > 0)
            {
                var newParent = Children[index - 1];
                Children.RemoveAt(index);
                newParent.Children.Add(child);
                child.Parent = newParent;
            }
        }

        /// <summary>
        /// Moves the child up one level, placing it straight after this node.
        /// </summary>
        public void MoveLeft(TreeNode<T> child)
        {
            if (Parent != null && Children.Remove(child))
            {
                Parent.Children.Insert(Parent.Children.IndexOf(this) + 1, child);
                child.Parent = Parent;
            }
        }

        /// <summary>
        /// Runs the action on this node, then on every descendant, depth first.
        /// </summary>
        public void Traverse(Action<TreeNode<T>> action)
        {
            action(this);
            foreach (var child in Children.ToList())
            {
                child.Traverse(action);
            }
        }

        /// <summary>
        /// This node's value followed by its descendants' values, depth first.
        /// </summary>
        public IEnumerable<T> Flatten()
        {
            return new[] { Value }.Concat(Children.SelectMany(x => x.Flatten()));
        }

        /// <summary>
        /// Levels below the top level: the root and its children are at 0, their children at 1.
        /// </summary>
        public int Depth()
        {
            var depth = 0;
            for (var node = Parent; node != null && node.Parent != null; node = node.Parent)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>
        /// The value's text after one indent per level of depth.
        /// </summary>
        public string Indented(string indent)
        {
            return string.Concat(Enumerable.Repeat(indent, Depth())) + Value;
        }
    }
}
