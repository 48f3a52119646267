/*
 * JSON reply listing active and historical alarms; both arrays start empty, so a list that is not
 * filled serializes as empty, not null.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetAlarmsResponse
    {
        public AtviseAlarm[] active { get; set; }

        public AtviseAlarm[] history { get; set; }

        public GetAlarmsResponse()
        {
            active = new AtviseAlarm[0];
            history = new AtviseAlarm[0];
        }
    }
}
