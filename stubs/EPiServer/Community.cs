// Stand-in for the community framework (not the real product): entities with tags, tags and tag
// clouds, visits, sites, the cache, entity providers and validation, in memory; DatabaseHandler
// runs named stored functions on PostgreSQL through Npgsql. Only what the wiki's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using EPiServer.Common.Cache;
using EPiServer.Common.Data;
using EPiServer.Common.Security;
using EPiServer.Common.Tags;
using Npgsql;

namespace EPiServer.Common
{
    public interface ISite : EPiServer.ISite { }

    public interface ISiteAssignable { }

    public class Site : ISite
    {
        public Site(int id) { ID = id; }
        public int ID { get; private set; }
    }

    public static class SiteHandler
    {
        public static ISite CurrentSite { get { return new Site(1); } }
        public static ISite GetSite(int id) { return id > 0 ? new Site(id) : null; }
    }

    public interface ITaggableEntity
    {
        int ID { get; }
        TagCollection Tags { get; }
    }

    /// <summary>
    /// An entity of the framework. Its tags are stored per entity by FrameworkFactoryBase.UpdateEntity;
    /// entities from the cache are read-only, so tags are changed on a Clone().
    /// </summary>
    public abstract class FrameworkEntityBase : ICacheable, ITaggableEntity
    {
        private EntityTagCollection _entityTags;
        private bool _isClone;

        protected FrameworkEntityBase(int id) { ID = id; }

        public int ID { get; internal set; }
        public abstract string[] CacheKey { get; }

        public EntityTagCollection EntityTags
        {
            get
            {
                if (_entityTags != null)
                    return _entityTags;
                EntityTagCollection tags = FrameworkFactoryBase.LoadTags(this);
                if (_isClone)
                    _entityTags = tags;
                return tags;
            }
        }

        public TagCollection Tags
        {
            get
            {
                TagCollection tc = new TagCollection();
                tc.AddRange(EntityTags.Select(et => et.Tag));
                return tc;
            }
        }

        public object Clone()
        {
            FrameworkEntityBase clone = (FrameworkEntityBase)MemberwiseClone();
            clone._isClone = true;
            clone._entityTags = null;
            return clone;
        }
    }

    public interface IEntityProvider
    {
        object GetEntityInstance(Type type, int id);
        object GetEntityInstance(Type type, DbDataReader reader);
    }

    public static class EntityValidator
    {
        public static bool IsValidId(int id) { return id > 0; }

        public static void ValidateIsNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void ValidateIsCommittedEntity(FrameworkEntityBase entity, string name)
        {
            ValidateIsNotNull(entity, name);
            if (!IsValidId(entity.ID))
                throw new ArgumentException("The entity has not been committed.", name);
        }
    }
}

namespace EPiServer.Common.Security
{
    public interface IUser
    {
        string Name { get; }
    }

    public class User : IUser
    {
        public User(string name) { Name = name; }
        public string Name { get; private set; }
    }
}

namespace EPiServer.Community
{
    public static class CommunitySystem
    {
        public static Context.CommunityContext CurrentContext { get { return new Context.CommunityContext(); } }
    }
}

namespace EPiServer.Community.Context
{
    public class CommunityContext
    {
        public DefaultSecurity DefaultSecurity { get { return new DefaultSecurity(); } }
    }

    public class DefaultSecurity
    {
        /// <summary>The signed-in user, or null for an anonymous visitor.</summary>
        public IUser CurrentUser
        {
            get
            {
                System.Security.Principal.IIdentity id = EPiServer.Security.PrincipalInfo.CurrentPrincipal.Identity;
                return id.IsAuthenticated ? new User(id.Name) : null;
            }
        }
    }
}

namespace EPiServer.Common.Cache
{
    public interface ICacheable
    {
        string[] CacheKey { get; }
    }

    public class CacheableCollectionBase<T, TCollection> : List<T> where TCollection : CacheableCollectionBase<T, TCollection> { }

    /// <summary>An in-memory cache keyed by string arrays.</summary>
    public static class CacheHandler
    {
        private static readonly Dictionary<string, object> _cache = new Dictionary<string, object>();

        private static string Key(string[] key) { return string.Join("\u001f", key); }

        public static object GetCachedObject(Delegate getter, object[] args, string[] key)
        {
            lock (_cache)
            {
                object value;
                if (_cache.TryGetValue(Key(key), out value))
                    return value;
            }
            object fresh = getter.DynamicInvoke(args);
            if (fresh != null)
                lock (_cache) _cache[Key(key)] = fresh;
            return fresh;
        }

        public static void RemoveCachedObject(string[] key)
        {
            lock (_cache) _cache.Remove(Key(key));
        }

        /// <summary>Removes every entry that holds the object, alone or in a collection.</summary>
        public static void RemoveCachedObject(ICacheable obj)
        {
            string key = Key(obj.CacheKey);
            lock (_cache)
            {
                foreach (string k in _cache.Keys.ToList())
                {
                    object v = _cache[k];
                    IEnumerable list = v as IEnumerable;
                    if (k == key || (v is ICacheable && Key(((ICacheable)v).CacheKey) == key)
                        || (list != null && list.OfType<ICacheable>().Any(c => Key(c.CacheKey) == key)))
                        _cache.Remove(k);
                }
            }
        }
    }
}

namespace EPiServer.Common.Data
{
    /// <summary>
    /// Entity providers per entity type, from web.config appSettings "EntityProvider:&lt;type&gt;" =
    /// "&lt;provider type&gt;" (the provider's static GetProviderInstance() is used when it has one).
    /// </summary>
    public static class EntityProviderHandler
    {
        private static readonly Dictionary<Type, IEntityProvider> _providers = new Dictionary<Type, IEntityProvider>();

        public static void RegisterEntityProvider(Type entityType, IEntityProvider provider)
        {
            lock (_providers) _providers[entityType] = provider;
        }

        public static IEntityProvider GetEntityProvider(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                lock (_providers)
                {
                    IEntityProvider p;
                    if (_providers.TryGetValue(t, out p))
                        return p;
                }
                string name = ConfigurationManager.AppSettings["EntityProvider:" + t.FullName];
                if (name != null)
                {
                    Type providerType = Type.GetType(name, true);
                    System.Reflection.MethodInfo get = providerType.GetMethod("GetProviderInstance", Type.EmptyTypes);
                    IEntityProvider p = (IEntityProvider)(get != null ? get.Invoke(null, null) : Activator.CreateInstance(providerType));
                    RegisterEntityProvider(t, p);
                    return p;
                }
            }
            return null;
        }
    }

    public class FrameworkFactoryBase
    {
        private static readonly Dictionary<string, List<Tag>> _entityTags = new Dictionary<string, List<Tag>>();

        private static string Key(Type type, int id) { return GetTypeName(type) + "#" + id; }

        public static string GetTypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        internal static EntityTagCollection LoadTags(FrameworkEntityBase entity)
        {
            EntityTagCollection etc = new EntityTagCollection();
            lock (_entityTags)
            {
                List<Tag> tags;
                if (_entityTags.TryGetValue(Key(entity.GetType(), entity.ID), out tags))
                    etc.AddRange(tags.Select(t => new EntityTag(t)));
            }
            return etc;
        }

        internal static IEnumerable<KeyValuePair<string, List<Tag>>> AllEntityTags()
        {
            lock (_entityTags) return _entityTags.ToList();
        }

        /// <summary>Saves the entity's tags.</summary>
        public static void UpdateEntity(FrameworkEntityBase entity)
        {
            List<Tag> tags = entity.EntityTags.Select(et => TagHandler.Store(et.Tag)).ToList();
            lock (_entityTags) _entityTags[Key(entity.GetType(), entity.ID)] = tags;
        }

        /// <summary>Gives a new entity its id, then saves its tags.</summary>
        public static void UpdateEntity(FrameworkEntityBase entity, int newId)
        {
            EntityTagCollection tags = entity.EntityTags;
            entity.ID = newId;
            lock (_entityTags) _entityTags[Key(entity.GetType(), newId)] = tags.Select(et => TagHandler.Store(et.Tag)).ToList();
        }

        public static void RemoveEntity(FrameworkEntityBase entity)
        {
            lock (_entityTags) _entityTags.Remove(Key(entity.GetType(), entity.ID));
            EPiServer.Common.Visits.VisitHandler.RemoveVisits(entity);
        }
    }

    /// <summary>
    /// Runs named stored functions with positional arguments on PostgreSQL (connection string
    /// "EPiServerCommon" in web.config). RunInTransaction shares one connection and transaction.
    /// </summary>
    public static class DatabaseHandler
    {
        private static string _connectionString;

        [ThreadStatic]
        private static NpgsqlTransaction _transaction;

        public static string ConnectionString
        {
            get
            {
                if (_connectionString == null)
                {
                    ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["EPiServerCommon"];
                    _connectionString = cs == null ? null : cs.ConnectionString;
                }
                return _connectionString;
            }
            set { _connectionString = value; }
        }

        private static NpgsqlCommand Command(string procedure, object[] args)
        {
            NpgsqlConnection conn = _transaction != null ? _transaction.Connection : new NpgsqlConnection(ConnectionString);
            if (conn.State != ConnectionState.Open)
                conn.Open();
            NpgsqlCommand cmd = new NpgsqlCommand(procedure, conn, _transaction) { CommandType = CommandType.StoredProcedure };
            foreach (object a in args)
                cmd.Parameters.Add(new NpgsqlParameter { Value = a ?? DBNull.Value });
            return cmd;
        }

        public static DbDataReader GetReader(string procedure, params object[] args)
        {
            NpgsqlCommand cmd = Command(procedure, args);
            return cmd.ExecuteReader(_transaction != null ? CommandBehavior.Default : CommandBehavior.CloseConnection);
        }

        public static object GetScalar(string procedure, params object[] args)
        {
            NpgsqlCommand cmd = Command(procedure, args);
            try { return cmd.ExecuteScalar(); }
            finally { if (_transaction == null) cmd.Connection.Dispose(); }
        }

        public static int ExecuteNonQuery(string procedure, params object[] args)
        {
            NpgsqlCommand cmd = Command(procedure, args);
            try { return cmd.ExecuteNonQuery(); }
            finally { if (_transaction == null) cmd.Connection.Dispose(); }
        }

        public static void RunInTransaction(Action work)
        {
            if (_transaction != null)
            {
                work();
                return;
            }
            using (NpgsqlConnection conn = new NpgsqlConnection(ConnectionString))
            {
                conn.Open();
                _transaction = conn.BeginTransaction();
                try
                {
                    work();
                    _transaction.Commit();
                }
                catch
                {
                    _transaction.Rollback();
                    throw;
                }
                finally
                {
                    _transaction = null;
                }
            }
        }
    }
}

namespace EPiServer.Common.Queries
{
    public class IntegerCriterion { }

    public abstract class QueryBase
    {
        private readonly Dictionary<string, object> _criteria = new Dictionary<string, object>();

        protected QueryBase(Type entityType) { }

        protected T GetCriterion<T>(string name) where T : class
        {
            object value;
            return _criteria.TryGetValue(name, out value) ? (T)value : null;
        }

        protected void SetCriterion<T>(string name, T value) where T : class { _criteria[name] = value; }
    }

    /// <summary>The framework's query engine is not rebuilt.</summary>
    public static class QueryHandler
    {
        /// <summary>
        /// Always throws in this stub, whatever the query; the framework's QueryHandler runs the
        /// query and returns the matching entities as the requested collection type.
        /// </summary>
        public static TCollection GetQueryResult<T, TCollection>(QueryBase query)
        {
            throw new NotSupportedException("The community framework's query engine is not part of this stand-in.");
        }
    }
}

namespace EPiServer.Common.MultiLanguage { internal class Namespace { } }

namespace EPiServer.Common.Tags
{
    public class Tag
    {
        /// <summary>The tag of that name, stored when an entity is saved with it.</summary>
        public Tag(string name)
        {
            Tag known = TagHandler.GetTag(name);
            Name = name;
            ID = known == null ? 0 : known.ID;
        }

        internal Tag(int id, string name) { ID = id; Name = name; }

        public int ID { get; internal set; }
        public string Name { get; private set; }

        /// <summary>
        /// The site argument is ignored here, so every entity stored in memory that carries this
        /// tag counts, whereas the framework counts the tagged items of the given site.
        /// </summary>
        public int GetNumberOfTaggedItems(ISite site)
        {
            return FrameworkFactoryBase.AllEntityTags().Count(kv => kv.Value.Any(t => t.ID == ID));
        }
    }

    public class TagCollection : List<Tag> { }

    public class EntityTag
    {
        public EntityTag(Tag tag) { Tag = tag; }
        public Tag Tag { get; private set; }
    }

    public class EntityTagCollection : List<EntityTag>
    {
        /// <summary>Makes the collection hold exactly the given tags, keeping those it has.</summary>
        public void SelectiveAdd(TagCollection tags, IUser user)
        {
            RemoveAll(et => !tags.Any(t => string.Equals(t.Name, et.Tag.Name, StringComparison.OrdinalIgnoreCase)));
            foreach (Tag t in tags)
                if (!this.Any(et => string.Equals(et.Tag.Name, t.Name, StringComparison.OrdinalIgnoreCase)))
                    Add(new EntityTag(t));
        }
    }

    public interface IPredefinedTag
    {
        Tag Tag { get; }
    }

    public class PredefinedTag : IPredefinedTag
    {
        public PredefinedTag(Tag tag) { Tag = tag; }
        public Tag Tag { get; private set; }
    }

    public class PredefinedTagCollection : List<IPredefinedTag> { }

    public class TagCloudItem
    {
        public Tag Tag { get; internal set; }
        public int Weight { get; internal set; }
    }

    public class TagCloud
    {
        public List<TagCloudItem> Items { get; internal set; }
    }

    /// <summary>Tags in memory; predefined tags come from the appSetting "PredefinedTags" (comma list).</summary>
    public static class TagHandler
    {
        private static readonly List<Tag> _tags = new List<Tag>();

        internal static Tag GetTag(string name)
        {
            lock (_tags) return _tags.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal static Tag Store(Tag tag)
        {
            lock (_tags)
            {
                Tag known = GetTag(tag.Name);
                if (known != null)
                    return known;
                Tag stored = new Tag(_tags.Count + 1, tag.Name.Trim());
                _tags.Add(stored);
                return stored;
            }
        }

        public static PredefinedTagCollection GetPredefinedTags()
        {
            PredefinedTagCollection pdc = new PredefinedTagCollection();
            foreach (string name in (ConfigurationManager.AppSettings["PredefinedTags"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                pdc.Add(new PredefinedTag(Store(new Tag(name.Trim()))));
            return pdc;
        }

        /// <summary>The tags some entity uses.</summary>
        public static TagCollection GetTags(ISite site, IUser user, int page, int pageSize, out int totalItems)
        {
            List<int> used = FrameworkFactoryBase.AllEntityTags().SelectMany(kv => kv.Value).Select(t => t.ID).Distinct().ToList();
            TagCollection tc = new TagCollection();
            lock (_tags) tc.AddRange(_tags.Where(t => used.Contains(t.ID)));
            totalItems = tc.Count;
            List<Tag> paged = tc.Skip((page - 1) * pageSize).Take(pageSize).ToList();
            tc.Clear();
            tc.AddRange(paged);
            return tc;
        }

        /// <summary>The tags of entities of the type, weighted 1 to 10 by use.</summary>
        public static TagCloud GetTagCloud(Type entityType, IUser user, int maxItems)
        {
            string prefix = entityType == null ? null : FrameworkFactoryBase.GetTypeName(entityType) + "#";
            var counts = FrameworkFactoryBase.AllEntityTags().Where(kv => prefix == null || kv.Key.StartsWith(prefix))
                .SelectMany(kv => kv.Value).GroupBy(t => t.ID).Select(g => new { Tag = g.First(), Count = g.Count() })
                .OrderByDescending(x => x.Count).ThenBy(x => x.Tag.Name).Take(maxItems).ToList();
            int max = counts.Count == 0 ? 1 : counts.Max(x => x.Count);
            return new TagCloud { Items = counts.Select(x => new TagCloudItem { Tag = x.Tag, Weight = Math.Max(1, 10 * x.Count / max) }).ToList() };
        }
    }
}

namespace EPiServer.Common.Visits
{
    public class Visit
    {
        public Visit(FrameworkEntityBase entity) { Entity = entity; }
        public FrameworkEntityBase Entity { get; private set; }
    }

    /// <summary>Visits per entity, in memory.</summary>
    public static class VisitHandler
    {
        private static readonly Dictionary<string, int> _visits = new Dictionary<string, int>();

        private static string Key(FrameworkEntityBase e) { return FrameworkFactoryBase.GetTypeName(e.GetType()) + "#" + e.ID; }

        public static void AddVisit(Visit visit)
        {
            lock (_visits)
            {
                int n;
                _visits.TryGetValue(Key(visit.Entity), out n);
                _visits[Key(visit.Entity)] = n + 1;
            }
        }

        public static int GetNumberOfVisits(FrameworkEntityBase entity)
        {
            lock (_visits)
            {
                int n;
                return _visits.TryGetValue(Key(entity), out n) ? n : 0;
            }
        }

        internal static void RemoveVisits(FrameworkEntityBase entity)
        {
            lock (_visits) _visits.Remove(Key(entity));
        }
    }
}
