/*
 * Represents one entry in a tree. Each node holds a name, a full name, two ids, a flag, a state, a
 * file index and a count, plus a Parent link and a list of child nodes. It derives from NSObject
 * so AppKit can hold it, and ToString shows Name.
 */
using System.Collections.Generic;
using AppKit;
using Foundation;
using System.Collections;

namespace MacMBoxExport
{
	public class Node :NSObject
	{
		public Node Parent;
		#region Constructors
		public string Name
		{
			get;
			set;
		}

		public string FullName
		{
			get;
			set;
		}

		public int itemFlag
		{
			get;
			set;
		}

		public long Fid
		{
			get;
			set;
		}

		public long Pid
		{
			get;
			set;
		}

		public int State
		{
			get;
			set;
		}

		public int FileIndex
		{
			get;
			set;
		}

		public int iCount
		{
			get;
			set;
		}

		/// <summary>
		/// NodeList returns and replaces this same list. HasChildren is false while it is empty.
		/// </summary>
		public IList<Node> leaf = new List<Node>();
		public Node()
		{
		}

		public IList<Node> NodeList 
		{
			get
			{
				return leaf;
			}
			set
			{
				leaf = value;
			}
		}

		public bool HasChildren
		{
			get
			{
				return leaf.Count > 0;
			}
		}
		/// <summary>
		/// Parent and State are not set here, so Parent stays null and State stays 0 until
		/// assigned.
		/// </summary>
		public Node (string fldname,string FullAddr,long fldid,long fldpid,int flag,int index,int count)
		{
			Name = fldname;
			Fid = fldid;
			Pid = fldpid;
			FullName = FullAddr;
			itemFlag = flag;
			FileIndex = index;
			iCount = count;
		}
		#endregion
		#region Public Methods and Operators

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			// Name must be set first; the parameterless constructor leaves it null.
			return this.Name.ToString();
		}
		#endregion

	}
}
