using System;

namespace SecurOs.Common
{
    /// <summary>
    /// Запрошенный ресурс сервера не найден (HTTP 404)
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}
