// Stand-in for the WCF RIA Services client: entities and the entity sets that hold them.
namespace System.Windows.Ria
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;

    [DataContract]
    public abstract class Entity : INotifyPropertyChanged
    {
        internal EntitySetOperations? _setOperations;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract object GetIdentity();

        protected void ValidateProperty(string propertyName, object value)
        {
            Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
        }

        protected void RaiseDataMemberChanging(string propertyName)
        {
            if (this._setOperations == EntitySetOperations.None)
            {
                throw new NotSupportedException(this.GetType().Name + "." + propertyName + " cannot be changed: its entity set does not allow Edit.");
            }
        }

        protected void RaiseDataMemberChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Only None and Edit here, and not flags; the RIA Services enum is a flags set that also has
    /// Add, Remove and All.
    /// </summary>
    public enum EntitySetOperations
    {
        None,
        Edit
    }

    public abstract class EntityContainer
    {
        private readonly Dictionary<Type, object> _entitySets = new Dictionary<Type, object>();

        public EntitySet<TEntity> GetEntitySet<TEntity>() where TEntity : Entity
        {
            return (EntitySet<TEntity>)this._entitySets[typeof(TEntity)];
        }

        protected void CreateEntitySet<TEntity>(EntitySetOperations operations) where TEntity : Entity
        {
            this._entitySets.Add(typeof(TEntity), new EntitySet<TEntity>(operations));
        }
    }

    public sealed class EntitySet<TEntity> : IEnumerable<TEntity> where TEntity : Entity
    {
        private readonly List<TEntity> _entities = new List<TEntity>();
        private readonly EntitySetOperations _operations;

        internal EntitySet(EntitySetOperations operations)
        {
            this._operations = operations;
        }

        /// <summary>
        /// Adds the entity unless one with the same identity is held already; returns the held one.
        /// </summary>
        internal TEntity Attach(TEntity entity)
        {
            lock (this._entities)
            {
                TEntity held = this._entities.Find(e => Equals(e.GetIdentity(), entity.GetIdentity()));
                if (held != null)
                {
                    return held;
                }
                entity._setOperations = this._operations;
                this._entities.Add(entity);
                return entity;
            }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            lock (this._entities)
            {
                return this._entities.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
