/*
 * Specialises the library Result type to an int payload with DALError codes, and every CsvExporter
 * write method returns it. The static helpers translate between this type and the untyped Result
 * forms by casting codes between int and DALError while keeping the message.
 */
using System;
using Jalmenex.Base;

namespace Configurator.Exporter
{
    /// <summary>
    /// Обертка для результата преобразования
    /// </summary>
    public class DALResult : Result<int, DALError>
    {
        public DALResult(int data) : base(data)
        {
        }

        public DALResult(DALError errorCode, string message) : base(errorCode, message)
        {
        }

        public DALResult(Error<DALError> error) : base(error)
        {
        }

        public DALResult(bool isError, DALError errorCode, string message, int data) : base(isError, errorCode, message, data)
        {
        }

        // Статика - удобство
        public static DALResult ConvertErrorResult<T>(Result<T> res)
        {
            // The int code is cast to DALError without a range check, so an undefined code passes
            // through as a raw number.
            return new DALResult((DALError)res.ErrorCode, res.Message);
        }

        public static DALResult ConvertErrorResult<T>(Result<T, DALError> res)
        {
            return new DALResult(res.ErrorCode, res.Message);
        }

        public static Result<T> ConvertErrorResult<T>(DALResult res)
        {
            return new Result<T>((int)res.ErrorCode, res.Message);
        }

        public static DALResult Convert(Result<int> res)
        {
            if (res.IsError)
            {
                return new DALResult((DALError)res.ErrorCode, res.Message);
            }

            // On success the data value is carried over unchanged.
            return new DALResult(res.Data);
        }
    }
}
