namespace de.solleNix.paperCMD.Core
{
	/// <summary>
	/// Beschreibt die Ergebnisse eines Scanprozesses, d.h. die 
	/// im Dokument gefundenen Markierungen.
	/// </summary>
	internal struct MarkerConfig
	{
		//enthält eine Markierung
		internal int[] MarkerColor;
	}
}
