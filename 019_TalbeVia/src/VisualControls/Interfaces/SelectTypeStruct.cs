using System;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Структура для хранения информации о типе объекта
    /// </summary>
    public class SelectTypeStruct : IComparable, IEquatable<SelectTypeStruct>
    {
        private string _name;

        private string _entity;

        /// <summary> Конструктор </summary>
        /// <param name="name">Имя типа</param>
        /// <param name="entity">Имя сущности объекта</param>
        public SelectTypeStruct(string name, string entity)
        {
            _name = name;

            _entity = entity;
        }

        /// <summary>
        /// Возвращает имя типа
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Возвращает имя сущности объекта
        /// </summary>
        public string Entity
        {
            get { return _entity; }
        }

        /// <summary>
        /// Name is compared case-sensitively but Entity ignores case, so ("Doc","A") equals
        /// ("Doc","a") but not ("doc","A").
        /// </summary>
        public bool Equals(SelectTypeStruct other)
        {
            if (other == null)
            {
                return false;
            }

            return String.Compare(Name, other.Name, StringComparison.Ordinal) == 0
                && String.Compare(Entity, other.Entity, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override string ToString()
        {
            return _name;
        }

        /// <summary>
        /// Hashes Entity ignoring case to agree with Equals; null parts contribute 0 and XOR
        /// combines the two, so swapped values collide.
        /// </summary>
        public override int GetHashCode()
        {
            int res = 0;

            if (Name != null)
            {
                res ^= Name.GetHashCode();
            }

            if (Entity != null)
            {
                res ^= StringComparer.OrdinalIgnoreCase.GetHashCode(Entity);
            }

            return res;
        }

        /// <summary>
        /// Сравнивает с другим объектом: сначала по имени сущности, затем по имени типа
        /// </summary>
        /// <param name="obj">Сравниваемый объект</param>
        /// <returns>Результат сравнения</returns>
        public int CompareTo(object obj)
        { 
            // Any object that is not a SelectTypeStruct, null included, sorts before this one.
            var that = obj as SelectTypeStruct;
            if (that != null)
            {
                // Orders by Entity ignoring case first, then by Name case-sensitively, matching
                // the case rules in Equals.
                int res = String.Compare(Entity, that.Entity, StringComparison.OrdinalIgnoreCase); 
                if (res != 0)
                {
                    return res; 
                }

                return String.Compare(Name, that.Name, StringComparison.Ordinal);
            }
            return 1; 
        }
    }
}
