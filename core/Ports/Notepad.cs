/*
 * Keeps the notepad's entries as cells in a JSON file in the Personal folder, reloading them when
 * that folder changes. Every change reads the notepad property first, so the list is loaded before
 * Save writes the whole list back. Entries toggle between selected and not selected, and can be
 * joined into email text, either all of them or only the selected ones.
 */
using System.Collections.Generic;
using System.Linq;
using Tides.Core.Helpers;
using static Tides.Core.User.UIStructures;

namespace Tides.Core.Ports
{
    /// <summary>
    /// The notepad's entries, kept in the Personal folder. An entry's action is "SELECTED" or
    /// "NOT_SELECTED".
    /// </summary>
    public static class Notepad
    {
        const string NotepadFile = "notepad.json", SELECTED = "SELECTED", NOT_SELECTED = "NOT_SELECTED";
        static string loadedFrom;
        /// <summary>
        /// Null until notepad is first read; Save writes this field directly, so it relies on each
        /// caller having read notepad first.
        /// </summary>
        static List<ListCell> items;

        public static List<ListCell> notepad
        {
            get
            {
                if (Storage.Stale(ref loadedFrom))
                    items = Storage.Load(NotepadFile, new List<ListCell>());
                return items;
            }
        }

        public static void AddNotepadItem(string heading, string subheading)
        {
            notepad.Add(new ListCell(heading, subheading, NOT_SELECTED));
            Save();
        }

        public static void ChangeSelection(int index)
        {
            ListCell cell = notepad[index];
            // Any action other than SELECTED becomes SELECTED, so an unknown value counts as not
            // selected.
            cell.action = cell.action == SELECTED ? NOT_SELECTED : SELECTED;
            Save();
        }

        public static void DeleteNotepadItem(int index)
        {
            notepad.RemoveAt(index);
            Save();
        }

        public static void DeleteEntireNotepad()
        {
            notepad.Clear();
            Save();
        }

        public static void SwapItems(int indexOne, int indexTwo)
        {
            Storage.Swap(notepad, indexOne, indexTwo);
            Save();
        }

        /// <summary>
        /// Every entry: its heading, then its subheading, with a blank line between entries.
        /// </summary>
        public static string GetEmailText()
        {
            return EmailText(notepad);
        }

        public static string GetEmailSelectedText()
        {
            return EmailText(notepad.Where(cell => cell.action == SELECTED));
        }

        static string EmailText(IEnumerable<ListCell> cells)
        {
            // Entries ("A","x") and ("B","y") give "A\nx\n\nB\ny"; no entries give an empty
            // string.
            return string.Join("\n\n", cells.Select(cell => cell.heading + "\n" + cell.subheading));
        }

        static void Save()
        {
            Storage.Save(NotepadFile, items);
        }
    }
}
