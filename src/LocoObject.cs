public class LocoObject : RailVehicleObject
{
}
