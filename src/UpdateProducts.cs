/*
 * Writes productId.txt files under the Resources models folders: four fixed ids first, then one
 * per entry of the model list named by the context, each placed in the folder its entry's location
 * gives. parseLines turns lines holding an id and a location into a Hashtable that update walks.
 */
using UnityEngine;
using System.Collections;
using System;

public class UpdateProducts
{

	private Context ctx;
	private string basePath="Assets/Resources/";

        public UpdateProducts()
        {
        }

        public void update(Context c)
        {

                // Any SystemException in the block ends update silently, skipping every step after
                // the failing one.
                try {

			ctx = c;

			ctx.writeFileLines(basePath+"models/ModelHelis/ModelCX/productId.txt",
					new string [] {
						"heli.bladecx"});

			ctx.writeFileLines(basePath+"models/ModelPlanes/Apprentice/productId.txt",
					new string [] {
						"plane.apprentice"});

			ctx.writeFileLines(basePath+"models/ModelBoats/Rebel/productId.txt",
					new string [] {
						"com.wellafen.boat2.boat1"});

			ctx.writeFileLines(basePath+"models/ModelCars/Rage_2WD/productId.txt",
					new string [] {
						"car.rage"});

			Hashtable ht = parseLines(ctx.readFileLines(basePath + "ProductID/" + ctx.modelList));
			if (ht != null) {
				foreach (string productId in ht.Keys) {
					string location = (string)ht[productId];
					if (location != null) {
						// Text up to the first slash is dropped, so "ModelPlanes/Foo" gives
						// models/Foo/productId.txt; a location without a slash is kept whole,
						// since n is -1.
						int n = location.IndexOf("/");
						location = location.Substring(n+1);
						location = "models/" + location + "/productId.txt";
						ctx.writeFileLines(basePath+location,
						new string [] {
							productId,
							"\n" } );
					}
				}
			}

			ht = parseLines(ctx.readFileLines(basePath + "ProductID/" + ctx.landscapeList));
			if (ht != null) {
				foreach (string productId in ht.Keys) {
					string location = (string)ht[productId];
					if (location != null) {
						int n = location.IndexOf("/");
						location = location.Substring(n+2);
						location = "l" + location + "/productId.txt";
					}
				}
			}

		}
		catch (SystemException ) {
		}
	}

      	public Hashtable parseLines(string[] paramLines) {
                Hashtable h = new Hashtable();
		// Null input yields null rather than an empty table.
		if (paramLines == null) return null;
                for (int i = 0; i < paramLines.Length; i++) {
                      try {
                                string line = paramLines[i].Trim();
                                // A blank line ends parsing, so any lines after it are ignored.
                                if (line.Length == 0) {
                                      break;
                                }
                                int j = line.IndexOf("//");
                                if (j == 0) {
                                        continue;
				}
                                if (j > 0) {
                                        line = line.Substring(0, j);
				}
                                // Only spaces separate tokens, so tab-separated pairs are skipped,
                                // and tokens past the second are ignored.
                                string [] parts = line.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                                if (parts == null) {
                                        continue;
				}
                                if (parts.Length < 2) {
                                        continue;
				}
				// Add throws on a duplicate id; the catch drops that line, keeping the first
				// mapping.
				h.Add(parts[0], parts[1]);
			}                                                                              
                        catch (Exception) {
			}
		}
		foreach (string e in h.Keys) {
		}
		return h;
	}
}
