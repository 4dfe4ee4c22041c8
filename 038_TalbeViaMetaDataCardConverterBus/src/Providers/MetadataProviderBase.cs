using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using System.Data;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Schemas;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers
{
    /// <summary>
    /// Базовый класс-провайдер метаданных
    /// </summary>
    /// <typeparam name="TDataSet">Набор данных, соответствующий структуре выходной модели данных модуля</typeparam>
    /// <typeparam name="TModelClass">Класс, соответствующий низкоуровневой модели метаданных</typeparam>
    public sealed class MetadataProviderBase<TDataSet, TModelClass> : IMetadataProvider
        where TDataSet : DataSet
        where TModelClass : ILowLevelMetaModel<TDataSet>, new()
    {
        /// <summary>
        /// Зарегистрированный провайдер БД
        /// </summary>
        private readonly IDatabaseProvider _provider;

        /// <summary>
        /// Низкоуровневая модель метаданных
        /// </summary>
        private ILowLevelMetaModel<TDataSet> _lowLevelMetaModel;

        /// <summary>
        /// Схема БД
        /// </summary>
        private DatabaseSchema _databaseSchema;

        /// <summary>
        /// Инициализирует экземпляр класса
        /// </summary>
        /// <param name="provider">Зарегистрированный провайдер БД</param>
        public MetadataProviderBase(IDatabaseProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Возвращает схему БД
        /// </summary>
        /// <returns>Схема БД</returns>
        public DatabaseSchema GetDatabaseSchema()
        {
            // The schema and the cached model are built together and discarded together, so a
            // missing half means both are rebuilt from the database.
            if (_databaseSchema == null || _lowLevelMetaModel == null)
            {
                _lowLevelMetaModel = CreateModel();
                _databaseSchema = new DatabaseSchema();
                _lowLevelMetaModel.Fill(_databaseSchema);
            }
            return _databaseSchema;
        }

        /// <summary>
        /// Возвращает модель данных
        /// </summary>
        /// <returns>Модель данных</returns>
        public MetadataModel GetMetadataModel()
        {
            // Called only for its side effect of filling the cached model; Export reads from that
            // model, not from the returned schema.
            GetDatabaseSchema();
            return _lowLevelMetaModel.Export();
        }

        /// <summary>
        /// Возвращает модель данных для пользовательской схемы БД
        /// </summary>
        /// <param name="customSchema">Пользовательская схема БД</param>
        /// <returns>Модель данных</returns>
        public MetadataModel GetMetadataModelForCustomSchema(DatabaseSchema customSchema)
        {
            // A fresh model is used so the cached schema and model are left untouched by the
            // custom schema.
            ILowLevelMetaModel<TDataSet> metaModel = CreateModel();
            metaModel.FillForCustomSchema(customSchema);
            return metaModel.Export();
	    }

        /// <summary>
        /// Сохраняет модель данных
        /// </summary>
        /// <param name="metadata">Модель данных</param>
        /// <remarks>Инициирует синхронизацию БД с заданной моделью данных</remarks>
        public void SaveMetadataModel(MetadataModel metadata)
        {
            //загружаем созданную модель с заранее созданным дата-сетом
            ILowLevelMetaModel<TDataSet> savedMetaModel = CreateModel();
            // The imported model is the sync target; it is cast to TDataSet, so TModelClass must
            // derive from TDataSet or the cast throws.
            savedMetaModel.Import(metadata);
            // Ensures the cached model reflects the current database before it is compared with
            // the imported one.
            GetDatabaseSchema();
            //Синхронизируем БД со схемой
            _lowLevelMetaModel.Synchronize((TDataSet)savedMetaModel);
            //cохраняем схему
            _lowLevelMetaModel.Save(_databaseSchema);
            // Both caches are dropped after saving so the next read reloads the synchronized
            // database rather than the stale pre-sync state.
            _databaseSchema = null;
            _lowLevelMetaModel = null;
        }

        /// <summary>
        /// Создает экземпляр низкоуровневой модели данных
        /// </summary>
        /// <returns>Низкоуровневая модель данных</returns>
        private ILowLevelMetaModel<TDataSet> CreateModel()
        {
            // Every model gets the same registered database provider; there is no other setup
            // step.
            return new TModelClass {DatabaseProvider = _provider};
        }
    }
}
