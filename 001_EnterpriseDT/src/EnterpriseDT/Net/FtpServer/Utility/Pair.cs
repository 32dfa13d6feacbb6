using System;

namespace EnterpriseDT.Net.FtpServer.Utility
{
	/// <summary>
	/// A typed pairing of two objects (typed tuple)
	/// </summary>
	/// <typeparam name="TFirst">Type of the first object</typeparam>
	/// <typeparam name="TSecond">Type of the second object</typeparam>
	internal class Pair<TFirst, TSecond>
	{
		#region Fields
		
		/// <summary>
		/// No Equals or GetHashCode override, so two pairs holding equal values still compare
		/// unequal; both fields can be reassigned through the setters.
		/// </summary>
		private TFirst first;
		private TSecond second;

		#endregion Fields
		#region Ctors
		
		/// <summary>
		/// Creates new instance of the <see cref="Pair&lt;TFirst, TSecond&gt;"/>.
		/// </summary>
		/// <param name="first">The first object.</param>
		/// <param name="second">The second object.</param>
		public Pair(TFirst first, TSecond second)
		{
			// Values are stored as given, so a reference type is shared with the caller rather
			// than copied.
			this.first = first;
			this.second = second;
		}

		#endregion Ctors
		#region Props

		/// <summary>
		/// Gets or sets the first object in the pair.
		/// </summary>
		/// <value>The first object.</value>
		public TFirst First
		{
			get { return first; }
			set { first = value; }
		}

		/// <summary>
		/// Gets or sets the second object in the pair.
		/// </summary>
		/// <value>The second object.</value>
		public TSecond Second
		{
			get { return second; }
			set { second = value; }
		}

		#endregion Props
	}
}
