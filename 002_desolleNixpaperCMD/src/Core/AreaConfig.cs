namespace de.solleNix.paperCMD.Core
{
	/// <summary>
	/// Beschreibt die Ergebnisse eines Scanprozesses, d.h. die 
	/// im Dokument gefundenen Markierungen.
	/// </summary>
	internal struct AreaConfig
	{
		// Vektor von Config-Kombinationen 
		internal MarkerConfig[] Area;
	}
}
