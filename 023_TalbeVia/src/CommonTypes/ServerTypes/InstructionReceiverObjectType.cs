namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Kind of object that receives an instruction. The members before it count 0 to 13, so the
    /// explicit 14 follows them in order; inserting a member above it would collide with
    /// UnknownReceiver.
    /// </summary>
    public enum InstructionReceiverObjectType
    {
        User,
        Role,
        Department,
        OrganizationGroup,
        Organization,
        Citizen,
        GroupUser,
        PersonalGroupUser,
        SendingGroupDepartment,
        PrivateSendingGroupDepartment,
        SendingGroupOrgPartner,
        PrivateSendingGroupOrgPartner,
        SendingGroupPartner,
        PrivateSendingGroupPartner,
        UnknownReceiver = 14,
        /// <summary> Подразделение (тип участника, как его называет сервер: LDMemberInfo.OfType) </summary>
        OrganizationUnit,
        /// <summary>
        /// Получатель - само поручение (тип, не найденный среди получателей).
        /// </summary>
        Instruction,
        // Группы рассылки (имена типа получателя, которые SendInstructionRequest отвергает): код не задаёт им значений, новые 17-24.
        Mailgroup,
        Positiongroup,
        Schemegroup,
        Taskgroup,
        Departmentgroup,
        Partnergroup,
        Executorsgroup,
        Userssgroup,
    }
}
