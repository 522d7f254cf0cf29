public interface IMissionPointObject
{
}
