/*
 * Opens an OSM XML file to either fetch one object's tags by id or build a full OsmModel from it.
 * Both methods give up early, returning null or false, when the file does not exist.
 */
using QuaveNex.OSM.Models;
using OsmSharp.Complete;
using OsmSharp.Streams;

namespace QuaveNex.OSM;

public class OSMFileReader
{
  public static List<(string, string)>? FindObjectTags(string filePath, long osmId)
  {
    if (filePath is null || !File.Exists(filePath))
      return null;
    using FileStream? fileStream = File.OpenRead(filePath);

    var source = new XmlOsmStreamSource(fileStream);

    // OSM ids are unique only within each element type, so a node and a way with the same id match
    // alike. Whichever comes first in the file wins.
    var result = source.FirstOrDefault(x => x.Id == osmId);

    return result?.Tags?.Select(x => (x.Key, x.Value)).ToList();
  }

  public static bool TryMakeOSMModelFromFile(string filePath, out OsmModel? model)
  {
    model = null;
    if (!File.Exists(filePath))
      return false;

    using FileStream? fileStream = File.OpenRead(filePath);

    var source = new XmlOsmStreamSource(fileStream);

    model = OsmModel.FromOsmSource(source);

    // FromOsmSource as shown always returns a model, so this is true whenever the file exists and
    // parsing does not throw.
    return model is not null;
  }
}
