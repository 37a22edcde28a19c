/*
 * Response envelope filled by the two global filters: a status, plus either the body data or an
 * error message.
 */
using System.Net;

namespace NorreLia.Net.Models
{
    public class ApiResultModel
    {
        public HttpStatusCode HttpStatus { get; set; }
        public object HttpData { get; set; }
        public string HttpMessage { get; set; }
    }
}
