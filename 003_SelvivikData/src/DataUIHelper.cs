namespace Selvivik.Data
{
}
