using System;
using System.Windows;

namespace DorraLix
{
	/// <summary>
	///   Range class holds a start (first field) and end (second field) of range.</summary>
	class Range : System.IComparable
	{
        // Fields
		uint	from, to;

        // Constructor
		public Range(uint pFrom, uint pTo)
		{
			from = pFrom;
			to = pTo;
		}

        // Properties
        public uint From
		{
			get { return this.from; }
		}

		public uint To
		{
			get { return this.to; }
			set { this.to = value; }
		}

        // Methods
        public int CompareTo(object range)
		{
			// A non-Range argument throws InvalidCastException; null throws
			// NullReferenceException.
			if (((Range)range).From > this.From)
				return -1;
			if (((Range)range).From == this.From)
				return 0;
			return 1;
		}

	}
}
