using TalbeVia.Repository;
using System.ComponentModel;

namespace TalbeVia.Designer.Forms
{
	/// <summary>
	/// Класс <tt>One2ManyChildTypeDescriptor</tt> предназначен
    /// для формирования интерфейса администрирования свойств
    /// объекта типа <see cref="TalbeVia.Repository.IOne2ManyChild"/>
	/// из класса
	/// <see cref="System.ComponentModel.ICustomTypeDescriptor"/>
	/// <para>История: 2007-08-07 создан</para>
	/// <para>История: 2007-08-07 первоначальный ввод</para>
	/// </summary>
	public class One2ManyChildTypeDescriptor :
        DisplayNameTypeDescriptor                                           
	{
        
		/// <summary>
		/// Основное свойство
		/// </summary>
		private IOne2ManyChild child;

		/// <summary>
		/// Создает экземпляр класса <see cref="One2ManyChildTypeDescriptor"/>.
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        public One2ManyChildTypeDescriptor(IOne2ManyChild value)
		{
			// Value must not be null, because every property and ToString read child without a
			// check.
			child = value;
		}

        /// <summary>
        /// Свойство поля
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IOne2ManyChild Child { get { return child; } }

		/// <summary>
		/// Свойство отображаемое имя
        /// <para>История: 2007-08-07 создан</para>
		/// <para>История: 2007-08-07 первоначальный ввод</para>
		/// </summary>
		[PropertyDisplayName("Отображаемое имя")]
		public string Caption
		{
			get { return child.Caption; }
            // The empty setter drops any edit made in the property grid, so the grid always shows
            // the value read from child.
            set { }
		}

        /// <summary>
        /// Свойство логическое имя
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        [PropertyDisplayName("Логическое имя")]
        public string Name
        {
            get { return child.Name;  }
            set { }
        }

        /// <summary>
        /// Свойство имя типа
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        [PropertyDisplayName("Имя типа")]
        public string Type
        {
            // This label is fixed text and does not depend on child.
            get { return "Список объектов (Many2ManyChild)"; }
            set { }
        }


		/// <summary>
		/// Свойство агрегация
		/// <para>История: 2007-08-07 создан</para>
		/// <para>История: 2007-08-07 первоначальный ввод</para>
		/// </summary>
        [PropertyDisplayName("Агрегация")]
        public string Aggregation
        {
            get 
            {
                // The boolean flag is shown as a word in the grid.
                if (!child.Aggregation)
			    {
				    return "нет";
			    }
			    else
			    {
				    return "да";
			    }
            }
            set { }
        }

        /// <summary>
        /// Свойство объект-владелец
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        [PropertyDisplayName("Объект-владелец")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EntityTypeDescriptor Owner
        {
            get
            {
                // A new wrapper is made on every read. ExpandableObjectConverter lets the grid
                // expand the owner's own properties.
                return new EntityTypeDescriptor(child.Owner);
            }
            set { }
        }

        /// <summary>
        /// Свойство объекты списка
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        [PropertyDisplayName("Объекты списка")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EntityTypeDescriptor ListEntity
        {
            get
            {
                return new EntityTypeDescriptor(child.Entity);
            }
            set { }
        }

        /// <summary>
        /// Перегружаем метод ToString.
        /// <para>История: 2007-08-07 создан</para>
        /// <para>История: 2007-08-07 первоначальный ввод</para>
        /// </summary>
        public override string ToString()
        {
            // Trim makes a caption of only spaces count as empty. For example, caption "Order"
            // with name "Ord" gives "Order (Ord)", and caption "  " gives "<Не определено> (Ord)".
            if (child.Caption.Trim() != "")
            {
                return child.Caption + " (" + child.Name + ")";
            }
            else
            {
                return "<Не определено> (" + child.Name + ")";
            }
        }

		
	}
}
