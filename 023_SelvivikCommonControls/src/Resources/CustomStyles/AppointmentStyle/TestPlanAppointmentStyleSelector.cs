namespace Selvivik.CommonControls.Resources.CustomStyles.AppointmentStyle
{
}
