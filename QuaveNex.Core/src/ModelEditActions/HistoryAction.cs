/*
 * Keeps undo and redo for the shared core model as JSON snapshots in two static lists: past
 * states, with the current one last, and undone states, newest first. StoreState is called after
 * an edit, while Undo and Redo swap the model instance. For example, with history A,B,C, Undo
 * loads B and leaves history A,B and future C; Redo loads C and restores A,B,C.
 */
using static QuaveNex.Core.Constants.Enums;
using QuaveNex.Core.Models;
using BH.Engine.Geometry;
using BH.oM.Geometry;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace QuaveNex.Core.ModelEditActions
{
    public class HistoryAction
            : IModelEditAction
    {
        // ------------------------------
        // History Undo-Redo navigation
        // ------------------------------
        private const int _maxHistory = 10;
        /// <summary>
        /// Oldest snapshot first, each stored after an edit; the last entry is the current state and
        /// Undo returns to the one before it.
        /// </summary>
        private static List<string> _historyJson = new List<string>();
        /// <summary>
        /// The most recently undone state is at index 0.
        /// </summary>
        private static List<string> _futureJson = new List<string>();

        private static JsonSerializerSettings _jsonSettings = new JsonSerializerSettings()
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            TypeNameHandling = TypeNameHandling.All,
            // Lists are read into new lists, not appended to the ones the model's constructor makes.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented
        };

        public static void StoreState()
        {
            var current = JsonConvert.SerializeObject(CoreModelSingelton.Instance, _jsonSettings);
            _historyJson.Add(current);

            if (_historyJson.Count > _maxHistory)
            {
                _historyJson.RemoveAt(0);
            }

            // A new edit discards redo states, which no longer follow from the current model.
            _futureJson.Clear();
        }

        public static bool Undo()
        {
            // At least two snapshots are needed: the current state and one to go back to.
            if (_historyJson.Count < 2) return false;

            var previous = JsonConvert.DeserializeObject<CoreModel>(
                _historyJson[_historyJson.Count - 2], _jsonSettings);

            if (previous == null) return false;

            // The live model, not the last snapshot, is saved for redo, so changes made since the
            // last StoreState survive an undo-redo round trip.
            var cachedFuture = JsonConvert.SerializeObject(CoreModelSingelton.Instance, _jsonSettings);
            CoreModelSingelton.Instance = previous;
            _historyJson.RemoveAt(_historyJson.Count - 1);
            _futureJson = _futureJson.Prepend(cachedFuture).ToList();

            return true;
        }

        public static bool Redo()
        {
            if (_futureJson.Count == 0) return false;

            // Redo is refused once history holds ten snapshots.
            if (_historyJson.Count >= _maxHistory) return false;

            var future = JsonConvert.DeserializeObject<CoreModel>(_futureJson[0], _jsonSettings);
            if (future == null) return false;

            CoreModelSingelton.Instance = future;
            _historyJson.Add(_futureJson[0]);
            _futureJson.RemoveAt(0);

            return true;
        }

    }
}
