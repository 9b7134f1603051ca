/*
 * Builds and runs the web server. The raw-body formatter is registered ahead of the built-in ones,
 * long-lived services as singletons and the two database contexts once per request. The pipeline
 * then runs in this order: exception handler, body capture, sign-in, then controllers. Any
 * unhandled exception becomes a GenericResp in JSON with errorCode -1.
 */
using System;
using System.IO;
using ApiMsg;
using CV.WebServer.Formatters;
using CV.WebServer.Services;
using CV.WebServer.Stubs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

var builder = WebApplication.CreateBuilder(args);

// At index 0 this formatter is asked first, so string parameters get the text.
builder.Services.AddControllers(options => options.InputFormatters.Insert(0, new RawBodyInputFormatter()))
    .AddXmlSerializerFormatters();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<ICVManagedLoggerService, CVManagedLoggerService>();
builder.Services.AddSingleton<IWebSessionInfoService, WebSessionInfoService>();
builder.Services.AddSingleton<IXMLMessageHelperService, XMLMessageHelperService>();
builder.Services.AddSingleton<IBackendProcessorService, BackendProcessorService>();
builder.Services.AddScoped<ICVAuthDbContext, CVAuthDbContext>();
builder.Services.AddScoped<ICVMCCDbContext, CVMCCDbContext>();

var app = builder.Build();

app.UseExceptionHandler(errorApp => errorApp.Run(async context =>
{
    var error = context.Features.Get<IExceptionHandlerFeature>()?.Error;
    // A ParameterException, such as a non-integer route id, gives 400. Any other error gives 500.
    context.Response.StatusCode = error is ParameterException ? 400 : 500;
    await context.Response.WriteAsJsonAsync(new GenericResp { errorCode = -1, errorMessage = error?.Message });
}));

// Keeps the request body's text and type for CVMandatoryFields.
app.Use(async (context, next) =>
{
    // Buffering lets model binding read the body again after this read. The rewind to 0 makes that
    // second read start at the beginning.
    context.Request.EnableBuffering();
    using (var reader = new StreamReader(context.Request.Body, leaveOpen: true))
    {
        context.Items[CVWebUtil.RequestBodyStr_Key] = await reader.ReadToEndAsync();
    }
    context.Request.Body.Position = 0;
    // A missing content type, or one without "json", counts as XML.
    context.Items[CVWebUtil.RequestBodyType_Key] = context.Request.ContentType?.Contains("json", StringComparison.OrdinalIgnoreCase) == true
        ? CVWebUtil.RequestBodyType.JSON
        : CVWebUtil.RequestBodyType.XML;
    await next();
});

app.UseMiddleware<SignInMiddleware>();
app.MapControllers();

app.Run();
