using System.Collections.Generic;
using DeepNestLib;
using Gssoft.Gscad.DatabaseServices;

namespace NestingApp
{
    /// <summary>
    /// A sheet picked in the drawing, with the entities it was made from.
    /// </summary>
    public class SheetItem
    {
        public Sheet item;
        public List<ObjectId> objectIds;
    }

    /// <summary>
    /// A part with the entities it was made from (a null id for a part from a file) and how many
    /// copies are nested.
    /// </summary>
    public class PartItem
    {
        public NFP item;
        public List<ObjectId> objectIds;
        public int qnt;
    }

    /// <summary>
    /// The nesting context of the plug-in: the sheets and parts picked by the user, and what the
    /// last result drew.
    /// </summary>
    public class NestingContext2 : NestingContext
    {
        public List<SheetItem> sh_items = new List<SheetItem>();
        public List<PartItem> part_items = new List<PartItem>();

        /// <summary>
        /// PolygonsPar[k] is the index in part_items of Polygons[k].
        /// </summary>
        public List<int> PolygonsPar = new List<int>();

        /// <summary>
        /// The ids of the entities drawn by the last Apply.
        /// </summary>
        public List<ObjectId> current_all_oids = new List<ObjectId>();

        public void AddSheet(Sheet sheet, List<ObjectId> ids)
        {
            sh_items.Add(new SheetItem { item = sheet, objectIds = ids });
        }

        /// <summary>
        /// Adds the detail's polygon, its holes as children. A detail with no contour adds nothing.
        /// </summary>
        public void AddPart(RawDetail detail, List<ObjectId> ids, int qnt, string name = null)
        {
            var nfp = detail.ToNfp();
            if (nfp == null)
                return;
            if (name != null)
                nfp.Name = name;
            part_items.Add(new PartItem { item = nfp, objectIds = ids, qnt = qnt });
        }
    }
}
