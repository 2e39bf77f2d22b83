/*
 * Draws the PerfTimer entries as an IMGUI label list, only in debug builds. Each item gets one
 * line with its tag, name, call count and elapsed milliseconds.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen;
using NorneFen.Util;

namespace NorneFen.UI
{
	public class UIPerfTimer : MonoBehaviour
	{
		public Color fontColor = Color.white;
		public int fontSize = 20;

		void OnGUI ()
		{
			if( !Debug.isDebugBuild )
			{
				return;
			}
			// These settings change the shared GUI.skin label style, so other labels drawn with
			// that skin change too.
			GUI.skin.label.fontSize = fontSize;
			GUI.skin.label.fontStyle = FontStyle.Bold;
			GUI.skin.label.stretchWidth = true;
		
			List<PerfTimer.Item> items = PerfTimer.GetItems();
			int count = items.Count;
		
			GUI.color = fontColor;
			GUI.backgroundColor = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
			GUILayout.Label( "Performance Timer\n" );
			for( int ii = 0; ii < count; ii++ )
			{
				PerfTimer.Item item = items[ ii ];
				// An item tagged Net named Load with 3 calls taking 12.5 ms reads "Net - Load(3) :
				// 12.5(ms)".
				GUILayout.Label( item.tag + " - " + item.name + "(" + item.count.ToString() + ") : " + item.elapsedTime.ToString() + "(ms)", GUILayout.ExpandWidth( true ) );
			}
		}
	}
}
