namespace ObvaVex.Commissioning.WebServices
{
    /// <summary>
    /// Enumaration to identify the possible requests that ATVise can make.
    /// </summary>
    public enum AtviseWebMiRequest
    {
        /// <summary>
        /// No request made.
        /// </summary>
        Null =0,

        /// <summary>
        /// Read information request, it's answered with the model of the device.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#3_Read_Device_Information
        /// </summary>
        info=1,

        /// <summary>
        /// Credentials request that asks for the device identification.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#1_Device_Credentials
        /// </summary>
        authorize=2,

        /// <summary>
        /// One time Reading value request, it's answered with the requested value.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#5_One_Time_Reading_Value
        /// </summary>
        read=3,

        /// <summary>
        /// Write a new value request, it's answered with a Qualified value.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#7_Write_Value
        /// </summary>
        write=4,

        /// <summary>
        /// Subscribe data changes request, it's answered with the data subscription conditions.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#11.1_Subscribe_data_changes
        /// </summary>
        subscribedata=5,

        /// <summary>
        /// Get new dataValues from the subscription request, it's answered with the new values.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#11.2_Get_new_DataValues_form_subscription
        /// </summary>
        publish=6,

        /// <summary>
        /// Subscribe values that are in alarm status request, it's answered with the alarm subscription conditions.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#13.1_Subscribe_Alarms
        /// </summary>
        subscribefilter=7,

        /// <summary>
        /// Create subscription request, it's answered with the subscription conditions.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#9_Create_subscription
        /// </summary>
        createsubscription=8,

        /// <summary>
        /// Create session request, it's answered with the session info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#10_Create_session
        /// </summary>
        createsession=9,

        /// <summary>
        /// Execute order command request, it's answered with the result of the comand.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#2_Execute_Command
        /// </summary>
        invokecommand=10,

        /// <summary>
        /// Navigation to page request, it's answered with a notification of the navigation.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#Navigation_Command
        /// </summary>
        navigateto=11,

        /// <summary>
        /// Read single parameter info request, it's answered with the parameter info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#4.1_Read_Single_Parameter_Info
        /// </summary>
        paraminfo=12,

        /// <summary>
        /// Edit/write new value on a parameter request, it's answered with the result of the operation.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#4.3_Edit_Parameter
        /// </summary>
        editparam=13,

        /// <summary>
        /// Edit state value on a parameter request, it's answered with the result of the operation.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface##4.4_Edit_multi-state_Parameter
        /// </summary>
        editmultistateparam=14,

        /// <summary>
        /// Get status info request, it's answered with the current operation status.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface###3_Get_Current_Status
        /// </summary>
        currentstatus=15,

        /// <summary>
        /// Open display request, it's answered with boolean indicating wether the display has been opened.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/387.system_functions#opendisplay
        /// </summary>
        opendisplay=16,

        /// <summary>
        /// Get the access rights, it's answered with the access info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#14_Device_Access_Control
        /// </summary>
        get_access_right=17,

        /// <summary>
        /// Get ATVise alarms register, it's answered with the register info or a error message.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#15.1_System_Alarms_and_Events
        /// </summary>
        getalarms=18,

        /// <summary>
        /// Get the status of the latest NFC device scan, it's answered with the NFC device status and its info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#16_NFC_Support
        /// </summary>
        getlastnfcstatus=19,

        /// <summary>
        /// Get the connection status, it's answered with the OPCUA connection status.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#19_Get_connection_status
        /// </summary>
        connectionstatus=20,

        /// <summary>
        /// Get the requested device info, it's answered with the device info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#Get_device_info
        /// </summary>
        getdeviceinfo=21,

        /// <summary>
        /// Get the information about the server, it's answered with the server info.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#17_Backup
        /// </summary>
        getserverinfo=22,

        /// <summary>
        /// Open the requested document, it's answered with a boolean indicating wether the document has been opened.
        /// Atvise documentation: https://documentation.atvise.com/atstudio150/447.Web_Interface#18_documents
        /// </summary>
        opendocument=23,

        /// <summary>
        /// Get an enum description to use in a mapping, it's answered with the specified enum.
        /// </summary>
        getenumdescription= 24,

        /// <summary>
        /// Set the application configuration, it's answered with a booletan indicating if it has been done.
        /// </summary>
        setappconfig=25,

        /// <summary>
        /// Get the connection channel description, it's answered with the channel info.
        /// </summary>
        getconnectionchannel=26,

        /// <summary>
        /// Set the environment variable, it's answered with the same env var.
        /// </summary>
        setenvvar=27,

        /// <summary>
        /// Get the environment variable value, it's answered with the requested value or null.
        /// </summary>
        getenvvar=28,

        /// <summary>
        /// Get the information from the device, it's answered with the device info.
        /// </summary>
        exportdeviceinfo=29,
    }
}
