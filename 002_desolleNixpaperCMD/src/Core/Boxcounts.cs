namespace de.solleNix.paperCMD.Core
{
	/// <summary>
	/// Encapsulates the result of a scanning process: the markings found in the document.
	/// </summary>
	internal struct Boxcounts
	{
		/// <summary>
		/// Per-colour counts of found markings, plus the barcode text read from the document.
		/// </summary>
		internal int red;
		internal int green;
		internal int blue;
		internal int black;
		internal string barcode;
	}
}
