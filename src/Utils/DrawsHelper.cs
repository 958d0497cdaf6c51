/*
 * Erases drawing entities in the active document, either from a given list of ids or everything on
 * one named layer, optionally after a yes/no confirmation. Each path opens the entities for write
 * in a single transaction, erases them, commits once and then refreshes the editor display. The
 * layer path first asks LayersHelper.getLayerIDbyName whether the layer exists.
 */
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using System.Collections.Generic;
using System.Windows.Forms;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

namespace Utils
{
    public class DrawsHelper
    {
        #region Delete

        /// <summary>
        /// All listed entities are erased in one transaction with a single commit. If GetObject
        /// throws for an id, the exception leaves before Commit. The method returns true whenever
        /// it returns normally.
        /// </summary>
        public static bool DeleteAllEntities(List<ObjectId> oids)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            using (Gssoft.Gscad.DatabaseServices.Transaction trans = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId oid in oids)
                {
                    Gssoft.Gscad.DatabaseServices.DBObject obj;
                    obj = trans.GetObject(oid, OpenMode.ForWrite);
                    if (obj != null)
                    {
                        obj.Erase(true);
                    }
                }
                trans.Commit();
            }

            ed.UpdateScreen();

            return true;
        }

        public static bool DeleteAllEntitiesOnLayer(string layerName, string msg, string title)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            return DeleteEntitiesOnLayer(doc, ed, layerName, msg, title);
        }

        /// <summary>
        /// The result is false only when the user answers No. A missing layer, a failed selection
        /// or an empty selection all return true without erasing anything.
        /// </summary>
        private static bool DeleteEntitiesOnLayer(Document doc, Editor ed, string layerName
            , string msg, string title)
        {
            bool result = true;
            if (LayersHelper.getLayerIDbyName(layerName) != ObjectId.Null)
            {
                // The filter matches on the layer-name DXF group, so SelectAll returns the
                // drawing's entities on exactly that layer.
                SelectionFilter selFilter = new SelectionFilter(
                    new TypedValue[] { new TypedValue((int)DxfCode.LayerName, layerName) });

                PromptSelectionResult selRes = ed.SelectAll(selFilter);
                if (selRes.Status == PromptStatus.OK)
                {
                    var objectIds = new ObjectIdCollection(selRes.Value.GetObjectIds());
                    if (objectIds.Count > 0)
                    {
                        // An empty msg skips the dialog and erases at once.
                        if (msg == "" || MessageBox.Show(msg, title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
                            {
                                foreach (ObjectId oid in objectIds)
                                {
                                    DBObject obj;
                                    // Entities on a locked layer are opened too.
                                    obj = acTrans.GetObject(oid, OpenMode.ForWrite, false, true);
                                    obj.Erase(true);
                                }

                                acTrans.Commit();
                            }
                            ed.UpdateScreen();
                            // DoEvents lets queued window messages, such as repaints, run before
                            // control returns to the caller.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        #endregion Delete
    }
}
