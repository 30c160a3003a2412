/// <summary>
/// Класс вспомогательных методов для работы со строками
/// </summary>
internal sealed class StringHashUtil
{
    #region [METHODS]

    /// <summary>
    /// Метод получения хеша строки
    /// </summary>
    /// <param name="s">Строка, от которой нужно рассчитать хеш</param>
    /// <returns></returns>
    internal static uint ComputeStringHash(string s)
    {
        uint hash = 0;

        // Null input returns 0 instead of throwing.
        if (s != null)
        {
            hash = 2166136261u;
            for (int i = 0; i < s.Length; ++i)
            {
                // FNV-1a step: XOR in each UTF-16 code unit, then multiply by the FNV prime.
                hash = (s[i] ^ hash) * 16777619u;
            }
        }

        return hash;
    }
    #endregion
}
