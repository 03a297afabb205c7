/*
 * Lists instrument names in unlock order, grouped by step. The first of the nine steps holds three
 * instruments, and each later step holds one or two.
 */
using System.Collections.Generic;

public class InstrumentsDatabase {
	public static List<List<string>> UnlockOrder = new List<List<string>> {
		new List<string> { "Djembe", "Castanets", "Wood block" },
		new List<string> { "Tambourine", "Cymbal" },
		new List<string> { "Maracas", "Guiro" },
		new List<string> { "Tom-tom drum" },
		new List<string> { "Snare drum" },
		new List<string> { "Bass drum" },
		new List<string> { "Triangle", "Hi-hat" },
		new List<string> { "Bongos", "Claves" },
		new List<string> { "Digital drum pad", "Gong" },
	};
}
