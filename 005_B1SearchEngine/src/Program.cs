using B1SearchEngine.Controllers;
using B1SearchEngine.Core;
using B1SearchEngine.Core.Interfaces;
using B1SearchEngine.Models;
using B1SearchEngine.Options;
using B1SearchEngine.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace B1SearchEngine
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Services.Configure<B1Enabler>(builder.Configuration.GetSection("B1Enabler"));
            builder.Services.Configure<IndexRefresh>(builder.Configuration.GetSection("IndexRefresh"));
            builder.Services.AddSingleton<IIndexConfigService, IndexConfigService>();
            builder.Services.AddSingleton<IIndexStateManager, IndexStateManager>();
            builder.Services.AddSingleton<IIndexDataService, B1EnablerIndexDataService>();
            // One index instance: it keeps the latest batch results.
            builder.Services.AddSingleton<ISearchIndex<DynamicIndexItem>, SearchIndex<DynamicIndexItem>>();
            builder.Services.AddSingleton<IIndexManager, IndexManager>();
            builder.Services.AddCors(options => options.AddPolicy("AllowAll", policy => policy.AllowAnyOrigin().AllowAnyMethod().AllowAnyHeader()));
            // Newtonsoft binds and writes the ExpandoObject items as plain JSON.
            builder.Services.AddControllers().AddNewtonsoftJson();

            var app = builder.Build();
            app.UseCors();
            app.MapControllers();
            app.Services.GetRequiredService<IIndexManager>().Start();
            app.Run();
        }
    }
}
