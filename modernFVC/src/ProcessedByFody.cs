/*
 * Holds internal string constants recording versions of the Fody weaver and its PropertyChanged
 * add-in.
 */
using System;

internal class ProcessedByFody {
	internal const String FodyVersion = "3.0.3.0";
	internal const String PropertyChanged = "2.5.6.0";
}
