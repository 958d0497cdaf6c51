/*
 * Looks up, creates and queries layers in the working database, and selects entities by layer
 * through the active document's editor. The lookups walk the layer table in a short read
 * transaction, skip erased records and compare names exactly, returning ObjectId.Null when nothing
 * matches. createLayer calls FindLayerIdByName first and opens the layer table for write only when
 * that lookup finds nothing. getLayerIDbyName does the same walk as FindLayerIdByName but lets
 * exceptions propagate, while FindLayerIdByName returns ObjectId.Null on any exception.
 */
using Gssoft.Gscad.ApplicationServices;
using Gssoft.Gscad.DatabaseServices;
using Gssoft.Gscad.EditorInput;
using System;
using Application = Gssoft.Gscad.ApplicationServices.Core.Application;

namespace Utils
{
    public class LayersHelper
    {
        #region Layer

        /// <summary>
        /// The object is opened with openErased and forceOpenOnLockedLayer both true, so erased
        /// objects and objects on locked layers are returned too. Any exception aborts the
        /// transaction, and the method then returns null.
        /// </summary>
        public static DBObject OpenObjectForRead(ObjectId objectId)
        {
            var database = HostApplicationServices.WorkingDatabase;
            var trans = database.TransactionManager.StartTransaction();
            DBObject entity = null;
            try
            {
                entity = trans.GetObject(objectId, OpenMode.ForRead, true, true);
                trans.Commit();
            }
            catch (Exception)
            {
                trans.Abort();
            }
            finally
            {
                trans.Dispose();
            }
            return entity;
        }

        public static ObjectId FindLayerIdByName(string nameLayer)
        {
            // ObjectId.Null is returned both when no layer matches and when an exception occurs.
            var objectId = ObjectId.Null;

            var database = HostApplicationServices.WorkingDatabase;
            var trans = database.TransactionManager.StartTransaction();

            try
            {
                // The table and each record are read in the same transaction.
                LayerTable layerTable = (LayerTable)trans.GetObject(database.LayerTableId, OpenMode.ForRead);

                // Erased layers are among the ids visited here, and are skipped.
                foreach (ObjectId id in layerTable)
                {
                    if (id.IsErased)
                        continue;
                    LayerTableRecord layer = (LayerTableRecord)trans.GetObject(id, OpenMode.ForRead);
                    // The comparison is an ordinal, case-sensitive string equality.
                    if (layer.Name == nameLayer)
                    {
                        objectId = layer.ObjectId;
                        break;
                    }
                }
                trans.Commit();
            }
            catch (Exception) { trans.Abort(); }
            finally { trans.Dispose(); }

            return objectId;
        }

        /// <summary>
        /// An existing layer's id is returned without opening anything for write. A new layer is
        /// created only when the lookup fails.
        /// </summary>
        public static ObjectId createLayer(string layerName)
        {
            var result = ObjectId.Null;

            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;

            var foundLayerId = FindLayerIdByName(layerName);
            if (foundLayerId != ObjectId.Null)
            {
                return foundLayerId;
            }

            try
            {
                Database db = HostApplicationServices.WorkingDatabase;

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    ObjectId layerID = ObjectId.Null;
                    // The layer table is opened with forceOpenOnLockedLayer set to true.
                    LayerTable layerTable = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead, false, true);
                    LinetypeTable linetypeTable = (LinetypeTable)trans.GetObject(db.LinetypeTableId, OpenMode.ForWrite, false, true);

                    LayerTableRecord newLayer = new LayerTableRecord() { Name = layerName };
                    // This is a second check inside the transaction. If the layer already exists
                    // here (a name differing only in case), its id is returned.
                    if (!layerTable.Has(newLayer.Name))
                    {
                        // The table is switched from read to write only on the branch that
                        // actually adds a record.
                        layerTable.UpgradeOpen();
                        layerTable.Add(newLayer);
                        // Registering the new record with the transaction makes the commit keep it
                        // in the database.
                        trans.AddNewlyCreatedDBObject(newLayer, true);
                        layerID = newLayer.ObjectId;
                    }
                    else
                        layerID = layerTable[newLayer.Name];

                    trans.Commit();
                    newLayer.Dispose();

                    result = layerID;
                }
            }
            catch (System.Exception ex)
            {
                // A duplicate-name error returns ObjectId.Null silently. Any other error is also
                // reported on the active document's command line, then returns ObjectId.Null.
                if (ex.Message != "eDuplicateRecordName")
                {
                    ed.WriteMessage("\nError in createLayer: " + ex.Message);
                }
                return ObjectId.Null;
            }

            return result;
        }

        /// <summary>
        /// The entity-type filter and the layer filter must both match. For example, dxfName "LINE"
        /// with layer "0" selects only the lines on layer 0.
        /// </summary>
        public static ObjectIdCollection getEntitiesOnLayer(string nameLayer, string dxfName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            TypedValue[] resBuf = { new TypedValue((int)DxfCode.Start, dxfName),
                new TypedValue((int)DxfCode.LayerName, nameLayer) };
            PromptSelectionResult psr = ed.SelectAll(new SelectionFilter(resBuf));
            // Any status other than OK, including an empty match, yields an empty collection
            // rather than null.
            if (psr.Status != PromptStatus.OK)
            {
                return new ObjectIdCollection();
            }
            else
            {
                var result = new ObjectIdCollection(psr.Value.GetObjectIds());
                return result;
            }
        }


        /// <summary>
        /// DrawsHelper uses this to decide whether a layer exists before selecting its entities.
        /// </summary>
        public static ObjectId getLayerIDbyName(string layerName)
        {
            var result = ObjectId.Null;

            Database db = Gssoft.Gscad.DatabaseServices.HostApplicationServices.WorkingDatabase;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                LayerTable acLyrTbl;
                // The table is opened with openErased true, but erased layer records are still
                // skipped in the loop below.
                acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead, true, true);
                foreach (ObjectId layerId in acLyrTbl)
                {
                    if (layerId.IsErased)
                        continue;
                    LayerTableRecord layerTableRecord = (LayerTableRecord)acTrans.GetObject(layerId, OpenMode.ForRead);
                    if (layerTableRecord.Name == layerName)
                    {
                        result = layerTableRecord.ObjectId;
                        break;
                    }
                }
                acTrans.Commit();
            }

            return result;
        }

        #endregion Layer
    }
}
