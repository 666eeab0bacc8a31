/*
 * Generic list helpers test membership with a caller-supplied equality and merge two lists into a
 * new one. Each merge appends, in order, one entry for every matching pair across the lists, then
 * first-list items with no match in the second, then second-list items with no match in the first.
 * Both lists stay locked, first then second, for the whole merge. The string merge adds items as
 * they are, the simple merge clones every item it adds, and the complex merge updates and adds the
 * first list's own objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalsalio.UI.Utils
{
	/// <summary>
	/// ComplexType must be a class with a public parameterless constructor; SimpleType may be any
	/// type, value types included.
	/// </summary>
	public static class Collections<ComplexType, SimpleType> where ComplexType : class, new()
	{
		//-----------------------------------------------------------------------------
		public static bool EqualComplexType(ComplexType t1, ComplexType t2)
		{
			return t1.Equals(t2);
		}

		//-----------------------------------------------------------------------------
		public static bool EqualSimpleType(SimpleType t1, SimpleType t2)
		{
			return t1.Equals(t2);
		}

		//-----------------------------------------------------------------------------
		private static bool Contains(IList<object> listT, object t, Func<object, object, bool> equals)
		{
			// Linear scan that stops at the first match; it serves the string merge, which passes
			// its lists in as object lists.
			foreach (object obj in listT)
				if (equals(t, obj))
					// found in list
					return true;

			return false;
		}

		//-----------------------------------------------------------------------------
		public static bool Contains(IList<ComplexType> listT, ComplexType t, Func<ComplexType, ComplexType, bool> equals)
		{
			foreach (ComplexType obj in listT)
				if (equals(t, obj))
					// found in list
					return true;

			return false;
		}

		//-----------------------------------------------------------------------------
		public static bool ContainsSimpleType(IList<SimpleType> listT, SimpleType t, Func<SimpleType, SimpleType, bool> equals)
		{
			foreach (SimpleType obj in listT)
				if (equals(t, obj))
					// found in list
					return true;

			return false;
		}

		//-----------------------------------------------------------------------------
		public static bool ContainsComplexType(IList<ComplexType> listT, ComplexType t, Func<ComplexType, ComplexType, bool> equals)
		{
			foreach (ComplexType obj in listT)
				if (equals(t, obj))
					// found in list
					return true;

			return false;
		}

		//-----------------------------------------------------------------------------
		public static IList<string> UpdatedConcatenateStr(IList<string> list1, IList<string> list2, Func<object,object,bool> equals = null)
		{
			if (list1 == null || list2 == null)
				throw new NullReferenceException("One of the lists being updated concatenated is null");

			IList<string> concatList = new List<string>();

			if (equals == null)
				equals = (a, b) => (string) a == (string) b;

			// Any other code that locks both lists should take them in this same order, or two
			// threads can deadlock.
			lock (list1)
			lock (list2)
			{
				// Each matching pair adds one entry, so duplicates multiply: list1 {a, a} with
				// list2 {a} gives two a here. For {a, b} and {b, c} the result is {b, a, c}.
				foreach (string t in list1)
					foreach (string t2 in list2)
						if (equals(t,t2))
						{
							string clone = t; // clone t object 
							concatList.Add(clone);
						}

				foreach (string t in list1)
					if (!Contains(list2.Cast<object>().ToList(), t, equals))
						concatList.Add(t);

				foreach (string t in list2)
					if (!Contains(list1.Cast<object>().ToList(), t, equals))
						concatList.Add(t);
			}

			return concatList;
		}

		//-----------------------------------------------------------------------------
		public static IList<SimpleType> UpdatedConcatenateSimpleType(IList<SimpleType> list1, IList<SimpleType> list2, Func<SimpleType, SimpleType> clone, Func<SimpleType, SimpleType, SimpleType> update, Func<SimpleType, SimpleType, bool> equal = null)
		{
			if (list1.Count <= 0 && list2.Count <= 0)
				return new List<SimpleType>();
			// Only index 0 of each list is checked for null; a null further on reaches equal or
			// clone unchecked.
			if (list1.Count > 0 && list1[0] == null || list2.Count > 0 && list2[0] == null)
				throw new TypeInitializationException(list2[0].ToString() ?? "", null); // second args object is uninitialized

			IList<SimpleType> concatList = new List<SimpleType>();

			lock (list1)
			lock (list2)
			{
				if (equal == null)
					equal = EqualSimpleType;

				foreach (SimpleType t in list1)
					foreach (SimpleType t2 in list2)
						if (equal(t,t2))
						{
							// A merged entry is list1's item cloned and then combined with its
							// list2 match by update; the unmatched items below are cloned too, so
							// no input element is added directly.
							SimpleType clone1 = clone(t); // clone object with deep copy
							SimpleType clone2 = update(clone1, t2);
							concatList.Add(clone2);
						}

				foreach (SimpleType t in list1)
					if (!ContainsSimpleType(list2, t, equal))
						concatList.Add(clone(t));

				foreach (SimpleType t in list2)
					if (!ContainsSimpleType(list1, t, equal))
						concatList.Add(clone(t));				
			}
			return concatList;
		}

		//-----------------------------------------------------------------------------
		public static IList<ComplexType> UpdatedConcatenateComplexType(IList<ComplexType> list1, IList<ComplexType> list2, Action<ComplexType, ComplexType> update, Func<ComplexType, ComplexType, bool> equal = null)
		{
			if (list1 == null && list2 == null)
				return new List<ComplexType>();
			// With one list null, the other list itself is returned rather than a copy, and no
			// lock is taken.
			if (list1 == null)
				return list2;
			if (list2 == null)
				return list1;

			if (list1.Count > 0 && list1[0] == null || list2.Count > 0 && list2[0] == null)
				throw new TypeInitializationException(list2[0].ToString() ?? "", null); // second args object is uninitialized

			IList<ComplexType> concatList = new List<ComplexType>();

			lock (list1)
			lock (list2)
			{
				if (equal == null)
					equal = EqualComplexType;

				foreach (ComplexType t in list1)
					foreach (ComplexType t2 in list2)
						if (equal(t, t2))
						{
							// update mutates the list1 object in place and that same object is
							// added, so the caller's first list sees the change; unmatched items
							// are also added by reference.
							update(t, t2);
							concatList.Add(t);
						}

				foreach (ComplexType t in list1)
					if (!ContainsComplexType(list2, t, equal))
						concatList.Add(t);

				foreach (ComplexType t in list2)
					if (!ContainsComplexType(list1, t, equal))
						concatList.Add(t);
			}
			return concatList;
		}
    }
}
