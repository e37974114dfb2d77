/*
 * Maps each task method to the wire string its EnumMember attribute holds, which GetValue returns,
 * for example "create_task".
 */
using System.Runtime.Serialization;

namespace TerminalService.SDK.Enums
{
    public enum TaskMethod
    {
        [EnumMember(Value = "create_task")]
        CreateTask,

        [EnumMember(Value = "update_config")]
        UpdateConfig,

        [EnumMember(Value = "notification_task")]
        NotificationTask,
    }
}
