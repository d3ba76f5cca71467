/// <summary>
/// A value kept together with a check of it; a read whose check no longer matches the value throws
/// SecureValueException. Converts to and from T, so it reads and writes like the value itself.
/// </summary>
public class SecureValue<T>
{
    private static readonly int Key = new System.Random().Next();

    private T _value;
    private int _check;

    public SecureValue(T value)
    {
        _value = value;
        _check = CheckOf(value);
    }

    public T Value
    {
        get
        {
            if (CheckOf(_value) != _check)
                throw new SecureValueException();
            return _value;
        }
    }

    private static int CheckOf(T value)
    {
        return (value == null ? 0 : value.GetHashCode()) ^ Key;
    }

    public static implicit operator SecureValue<T>(T value)
    {
        return new SecureValue<T>(value);
    }

    public static implicit operator T(SecureValue<T> secure)
    {
        return secure.Value;
    }

    public override string ToString()
    {
        T value = Value;
        return value == null ? string.Empty : value.ToString();
    }
}
