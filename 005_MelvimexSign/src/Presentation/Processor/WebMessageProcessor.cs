/*
 * Turns an incoming message string into a WebMessage in two passes. The raw text is first read as
 * a JSON string literal, and that string's contents are then parsed as the object.
 */
using Newtonsoft.Json;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Sign.Presentation.Model;
using Melvimex.Sign.Presentation.Processor.Contracts;

namespace Melvimex.Sign.Presentation.Processor;

public class WebMessageProcessor : IWebMessageProcessor
{
    private readonly ILogger _logger;

    public WebMessageProcessor(ILogger logger)
    {
        _logger = logger;
    }

    public WebMessage Process(string message)
    {
        WebMessage webMessage = null;

        try
        {
            // The message arrives as JSON-encoded text, so it must be unwrapped to plain JSON
            // before the object parse.
            var json = JsonConvert.DeserializeObject<string>(message);
            webMessage = JsonConvert.DeserializeObject<WebMessage>(json);
        }
        catch (JsonException exception)
        {
            // A JSON failure is logged at Verbose and null is returned. Other exception types
            // propagate to the caller.
            _logger.LogException(exception, ELogLevel.Verbose);
        }

        return webMessage;
    }
}
