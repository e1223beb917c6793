/*
 * Contract for writing and reading an object's binary state in matching order.
 */
namespace PRIRATIX
{
    interface IBinarySerializable
    {
        void BinaryWrite();
        void BinaryRead();
    }
}
