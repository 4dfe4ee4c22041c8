using TalbeVia.Repository.Constraints;

namespace TalbeVia.Server.Repository.Constraints
{
    /// <summary>
    /// Загрузчик ограничений, записанных в узлах репозитория. Формат тот же, что у загрузчика
    /// клиентских ограничений, но значение считается константой, пока узел не указывает
    /// isNotConstant; вложенные NOT и INQUERY читаются таким же загрузчиком.
    /// </summary>
    internal sealed class ServerSideLoader : ClientSideLoader
    {
        protected override bool DefaultConstantValue
        {
            get { return true; }
        }

        protected override ClientSideLoader CreateClone()
        {
            return new ServerSideLoader();
        }
    }
}
