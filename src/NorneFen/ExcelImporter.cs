/*
 * Edit-mode component that holds a reference to a MonoBehaviour data container.
 */
using UnityEngine;

namespace NorneFen {
	[ExecuteInEditMode]
	public class ExcelImporter : MonoBehaviour {
		public MonoBehaviour dataContainer;

		public static void ReadExcelODBC(string filetoread, string sheetName, object dataContainer) {
		}
	}
}
