using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorneFen.UI;
using PopStarArcade;
using UnityEngine;

namespace Play
{
	/// <summary>
	/// The renderer stand-in: prints the active scene as text: each visible object that shows
	/// something (labels' texts, buttons with their labels, toggles, bars), under the root object
	/// or the open dialog it belongs to.
	/// </summary>
	public static class Show
	{
		public static string Scene()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene " + Application.loadedLevelName);
			foreach (GameObject root in Roots())
				Describe(root, root.name, sb);
			PSAGrid grid = Object.FindObjectOfType<PSAGrid>();
			if (grid && grid.dataArray.Length > 0)
				Board(grid, sb);
			return sb.ToString().TrimEnd();
		}

		/// <summary>
		/// The board, row 0 at the top: each cell's colour (Blue, Green, Purple, Red, Yellow; '?'
		/// uncoloured, '.' empty), then '*' when selected, 'w' for a weather cell or the letter of
		/// a letter cell; then the item cursor's row and column while one is on the board.
		/// </summary>
		static void Board(PSAGrid grid, StringBuilder sb)
		{
			const string colours = "?BGPRY";
			sb.Append("board   ");
			for (int column = 0; column < grid.columns; column++)
				sb.Append(column.ToString().PadRight(3));
			sb.AppendLine();
			for (int row = 0; row < grid.rows; row++)
			{
				sb.Append("  " + row.ToString().PadLeft(2) + "    ");
				for (int column = 0; column < grid.columns; column++)
				{
					PSACellInfo cell = grid.GetCellInfo(row, column);
					char colour = cell.isEmpty ? '.' : cell.starType < colours.Length ? colours[cell.starType] : '?';
					char mark = cell.isSelected ? '*' : cell.cellType == GameCellType.Weather ? 'w' : cell.cellType == GameCellType.Letter ? cell.letter : ' ';
					sb.Append(colour).Append(mark).Append(' ');
				}
				sb.AppendLine();
			}
			PSACellCursor cursor = Object.FindObjectOfType<PSACellCursor>();
			if (cursor)
				sb.AppendLine("cursor  " + cursor.row + " " + cursor.column);
		}

		/// <summary>Active root objects, in the order they were made.</summary>
		public static IEnumerable<GameObject> Roots()
		{
			return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
		}

		/// <summary>An object's lines; a dialog below it gets a block of its own.</summary>
		static void Describe(GameObject top, string title, StringBuilder sb)
		{
			List<string> lines = new List<string>();
			List<GameObject> dialogs = new List<GameObject>();
			HashSet<UILabel> shown = new HashSet<UILabel>();
			Walk(top.transform, top, lines, dialogs, shown);
			if (lines.Count > 0) {
				sb.AppendLine(title);
				foreach (string line in lines)
					sb.AppendLine("  " + line);
			}
			foreach (GameObject dialog in dialogs)
				Describe(dialog, "dialog " + dialog.name, sb);
		}

		static void Walk(Transform t, GameObject top, List<string> lines, List<GameObject> dialogs, HashSet<UILabel> shown)
		{
			if (!t.gameObject.activeInHierarchy || t.GetComponent<PSACell>())
				return;
			if (t.gameObject != top && t.GetComponent<UIDialogBase>()) {
				dialogs.Add(t.gameObject);
				return;
			}
			lines.AddRange(Lines(t.gameObject, shown));
			foreach (Transform child in t.Cast<Transform>().OrderBy(Slot))
				Walk(child, top, lines, dialogs, shown);
		}

		/// <summary>A grid row's slot, so that a grid's rows show in order; -1 for other objects.</summary>
		static int Slot(Transform t)
		{
			NorneFen.UIGridItem item = t.GetComponent<NorneFen.UIGridItem>();
			return item && item.itemData != null ? item.itemData.index : -1;
		}

		static IEnumerable<string> Lines(GameObject go, HashSet<UILabel> shown)
		{
			UIButton button = go.GetComponent<UIButton>();
			if (button) {
				UILabel text = go.GetComponentInChildren<UILabel>();
				if (text)
					shown.Add(text);
				yield return "button " + go.name + (text && text.text.Length > 0 ? " \"" + text.text + "\"" : string.Empty) + (button.isEnabled ? string.Empty : " (disabled)");
			}
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (toggle)
				yield return "toggle " + go.name + ": " + (toggle.value ? "on" : "off");
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			if (bar)
				yield return "bar " + go.name + ": " + bar.value.ToString("0.##");
			// A ranking row shows its friend and score, a mail row its sender and content.
			NorneFen.SNS.UISNSFriendListItem friend = go.GetComponent<NorneFen.SNS.UISNSFriendListItem>();
			if (friend && friend.friend != null)
				yield return "rank " + (friend.itemData.row + 1) + ": " + friend.friendName + " " + friend.friend[go.GetComponentInParent<NorneFen.SNS.UISNSFriendList>().sortDataName].number.ToString("0");
			NorneFen.Mail.UIMailListItem mail = go.GetComponent<NorneFen.Mail.UIMailListItem>();
			if (mail && mail.mailData != null)
				yield return "mail from " + (mail.snsUser != null ? mail.snsUser.name : mail.mailData.senderId) + ": " + mail.mailData.content.contentType + " " + mail.mailData.rawString;
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite && go.GetComponent<UICellType>())
				yield return "cell " + go.name + ": " + sprite.spriteName;
			else if (sprite && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
				yield return "sprite " + go.name + ": " + sprite.spriteName;
			UILabel label = go.GetComponent<UILabel>();
			if (label && label.text.Length > 0 && label.alpha > 0f && !shown.Contains(label))
				yield return "label " + go.name + ": " + label.text.Replace("\n", " / ");
		}
	}
}
