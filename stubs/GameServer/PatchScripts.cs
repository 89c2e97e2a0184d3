// Stand-in of the game's server: the patch scripts. Each space of data/patch.json has a patch
// version whose files (blank placeholders) lie in files/patch/<space>/<version>/, a top folder
// "common" or one per platform; the hash names that version's file set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class PatchScripts
    {
        static readonly JObject versions = Data.Load("patch");

        [Script("v1.3/patch/hash.obj")]
        static Dictionary<string, object> Hash(Request request)
        {
            string space = request["space"];
            if (space == null || versions[space] == null)
            {
                return Reply.Error(404, "unknown patch space " + space);
            }
            Dictionary<string, object> reply = Reply.Ok();
            reply["patchVersion"] = (int)versions[space];
            reply["hash"] = HashOf(space);
            return reply;
        }

        /// <summary>The files under the filter prefix, of every platform when none or "all" is asked.</summary>
        [Script("v1.3/patch/files.obj")]
        static Dictionary<string, object> Files(Request request)
        {
            string space = request["space"];
            if (space == null || versions[space] == null || request["hash"] != HashOf(space))
            {
                return Reply.Error(404, "unknown patch " + space + " " + request["hash"]);
            }
            string filter = request["filter"] ?? string.Empty;
            string platform = request["platform"] ?? string.Empty;
            Dictionary<string, object> reply = Reply.Ok();
            reply["files"] = Sizes(space)
                .Where(file => file.Key.StartsWith(filter, StringComparison.Ordinal))
                .Where(file => platform == string.Empty || platform == "all" || file.Key.StartsWith("common/") || file.Key.StartsWith(platform + "/"))
                .Select(file => new Dictionary<string, object> { { "path", file.Key }, { "size", file.Value } })
                .ToList();
            return reply;
        }

        static string Folder(string space)
        {
            return Path.Combine(Data.Folder("files"), "patch", space, ((int)versions[space]).ToString());
        }

        static SortedDictionary<string, long> Sizes(string space)
        {
            var sizes = new SortedDictionary<string, long>(StringComparer.Ordinal);
            foreach (string file in Directory.GetFiles(Folder(space), "*", SearchOption.AllDirectories))
            {
                sizes[Path.GetRelativePath(Folder(space), file).Replace('\\', '/')] = new FileInfo(file).Length;
            }
            return sizes;
        }

        static string HashOf(string space)
        {
            return EncodeHelper.Md5Hash(string.Join("\n", Sizes(space).Select(file => file.Key + " " + file.Value)));
        }
    }
}
