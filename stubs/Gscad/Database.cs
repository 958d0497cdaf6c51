// Part of the CAD stand-in: the in-memory drawing database, its tables, ids and transactions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gssoft.Gscad.Runtime;

namespace Gssoft.Gscad.DatabaseServices
{
    public enum OpenMode { ForRead, ForWrite, ForNotify }

    public enum DxfCode { Start = 0, LayerName = 8 }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) => (TypeCode, Value) = ((short)typeCode, value);
        public short TypeCode { get; }
        public object Value { get; }
    }

    public struct Handle
    {
        internal Handle(long value) => Value = value;
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    // An id names one object; two ids are equal when they name the same object.
    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject Target;
        internal ObjectId(DBObject target) => Target = target;
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => Target == null;
        public bool IsErased => Target != null && Target.IsErased;
        public RXClass ObjectClass => Target == null ? null : new RXClass(Target.DxfName);
        public bool Equals(ObjectId other) => ReferenceEquals(Target, other.Target);
        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);
        public override int GetHashCode() => Target == null ? 0 : Target.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }

    public sealed class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] values) : base(values) { }
    }

    public sealed class IdPair
    {
        internal IdPair(ObjectId key, ObjectId value, bool isCloned) => (Key, Value, IsCloned) = (key, value, isCloned);
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
    }

    public sealed class IdMapping : IEnumerable<IdPair>
    {
        internal readonly List<IdPair> Pairs = new List<IdPair>();
        public IEnumerator<IdPair> GetEnumerator() => Pairs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class DBObject : IDisposable
    {
        internal Database Db;
        long handle;
        public ObjectId Id => Db == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId ObjectId => Id;
        public Handle Handle => new Handle(handle);
        public bool IsErased { get; private set; }
        internal abstract string DxfName { get; }

        /// <summary>
        /// There is no open-for-write check here; the real API throws when the object was opened
        /// for read.
        /// </summary>
        public void Erase(bool erasing) => IsErased = erasing;

        // Nothing is locked or closed here, and the drawing owns its objects.
        public void UpgradeOpen() { }
        public void Dispose() { }

        // A deep copy that belongs to no database.
        public object Clone() => Copy();
        internal void Attach(Database db, long h) => (Db, handle) = (db, h);

        internal virtual DBObject Copy()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Attach(null, 0);
            copy.IsErased = false;
            return copy;
        }
    }

    public sealed class BlockTable : DBObject
    {
        internal override string DxfName => "TABLE";

        /// <summary>
        /// Only model space resolves here; a real drawing also has paper space and other blocks,
        /// whose names throw in this stub.
        /// </summary>
        public ObjectId this[string key] => string.Equals(key, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase)
            ? Db.Space.Id : throw new KeyNotFoundException("eKeyNotFound: " + key);
    }

    public sealed class BlockTableRecord : DBObject
    {
        public const string ModelSpace = "*Model_Space";
        internal readonly List<Entity> Entities = new List<Entity>();
        internal override string DxfName => "BLOCK_RECORD";

        // Layer "0" unless set; a 2D polyline's vertices get ids too.
        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Db != null)
                throw new InvalidOperationException("eAlreadyInDb");
            Db.Add(entity);
            // New entities always go to layer 0 here, where the real call uses the drawing's
            // current layer.
            if (entity.LayerId.IsNull)
                entity.LayerId = Db.Layer0;
            (entity as Polyline2d)?.Vertices.ForEach(Db.Add);
            Entities.Add(entity);
            return entity.Id;
        }
    }

    public sealed class LayerTableRecord : DBObject
    {
        public string Name { get; set; }
        internal override string DxfName => "LAYER";
    }

    public sealed class LayerTable : DBObject, IEnumerable<ObjectId>
    {
        readonly List<LayerTableRecord> records = new List<LayerTableRecord>();
        internal override string DxfName => "TABLE";
        public bool Has(string key) => records.Any(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string key] => records.FirstOrDefault(r => string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase))?.Id
            ?? throw new KeyNotFoundException("eKeyNotFound: " + key);

        public ObjectId Add(LayerTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name))
                throw new ArgumentException(Has(value.Name) ? "eDuplicateRecordName" : "eInvalidInput");
            Db.Add(value);
            records.Add(value);
            return value.Id;
        }

        public IEnumerator<ObjectId> GetEnumerator() => records.Select(r => r.Id).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class LinetypeTable : DBObject
    {
        internal override string DxfName => "TABLE";
    }

    public sealed class Database
    {
        readonly Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        long nextHandle = 1;
        internal readonly BlockTableRecord Space = new BlockTableRecord();
        internal readonly ObjectId Layer0;

        internal Database()
        {
            var blocks = new BlockTable();
            var layers = new LayerTable();
            var linetypes = new LinetypeTable();
            Add(blocks);
            Add(Space);
            Add(layers);
            Layer0 = layers.Add(new LayerTableRecord { Name = "0" });
            // The linetype table stays empty, while a real new drawing holds ByBlock, ByLayer and
            // Continuous.
            Add(linetypes);
            (BlockTableId, LayerTableId, LinetypeTableId) = (blocks.Id, layers.Id, linetypes.Id);
        }

        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId CurrentSpaceId => Space.Id;
        public TransactionManager TransactionManager { get; } = new TransactionManager();

        internal void Add(DBObject obj)
        {
            obj.Attach(this, nextHandle);
            objects[nextHandle++] = obj;
        }

        internal DBObject Find(long handle) => objects.TryGetValue(handle, out var obj) ? obj : null;

        // The mapping holds the owner (not cloned) and each original with its clone.
        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferXlation)
        {
            // The deferXlation flag is ignored here.
            if (!(id.Target is BlockTableRecord owner))
                throw new ArgumentException("eInvalidOwnerObject");
            mapping.Pairs.Add(new IdPair(id, id, false));
            foreach (var source in identifiers)
            {
                if (!(source.Target is Entity entity) || entity.IsErased)
                    throw new ArgumentException(source.Target is Entity ? "eWasErased" : "eInvalidInput");
                var copy = (Entity)entity.Copy();
                owner.AppendEntity(copy);
                mapping.Pairs.Add(new IdPair(source, copy.Id, true));
            }
        }
    }

    public static class HostApplicationServices
    {
        /// <summary>
        /// This always follows the active document here; the real property can be set to another
        /// database.
        /// </summary>
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
    }

    public class TransactionManager
    {
        internal TransactionManager() { }
        public Transaction StartTransaction() => new Transaction();
    }

    // Changes go straight into the drawing; there is nothing to commit or roll back.
    public class Transaction : IDisposable
    {
        internal Transaction() { }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            // The open mode and the locked-layer flag are ignored, so the object itself comes back
            // open to any change.
            if (id.IsNull || id.Target.IsErased && !openErased)
                throw new InvalidOperationException(id.IsNull ? "eNullObjectId" : "eWasErased");
            return id.Target;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.Db == null)
                throw new InvalidOperationException("eNotInDatabase");
        }

        public void Commit() { }
        public void Abort() { }
        public void Dispose() { }
    }
}
