namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Способ рассылки поручения. Значения 1-4 - вид маршрута из SendTypeBuilder (веер/цепочка, с ответственным исполнителем или без); Type1-Type4 - их прежние имена.
    /// </summary>
    public enum MailSendingTypes
    {
        FanWithExecutive = 1,
        Fan = 2,
        ChainWithExecutive = 3,
        Chain = 4,
        AllForReading,
        Attachments,
        ByLabel,
        Deadline,
        Decision,
        Documents,
        FanIn,
        FanInWithBoss,
        Incoming,
        Link,
        Outgoing,
        Parallel,
        PhasedOnecase,
        PhasedOnecaseByAgreement,
        PhasedParallel,
        Report,
        Resolutions,
        SequentiallyIn,
        SequentiallyInWithBoss,
        ToExecutives,
        ToExecutivesForControl,
        // Код (SendInstructionRequest) не задаёт значений этим способам: новые 26-28.
        PersonalForControl,
        Acquaint,
        ForRegistration,
    }
}
