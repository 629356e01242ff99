using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using FenveRix.Repositories;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Helpers;

namespace TempoMobile.Repositories.Services
{
    public class TextosRepository : BaseRepository<Texto>, ITextosRepository
    {
        public TextosRepository()
            : base(TMConstants.DATABASE_TEXTS_NAME)
        {
            List<Texto> textos = GetAll();
            if (textos.Any() == false) { 
                //LLegan los textos vacios
                var _listaTextos = DatabaseInitializer.Instance.Textos;
                //al ser la primera carga de texto, es en sapaniol
                SettingsHelpers.VolcadoDeTextosASettings(_listaTextos, "es");
                //Actualizamos la BBDD
                BulkInsert(_listaTextos);
            }
            else
            { 
                //Si tenemos textos
                //Obtengo la cultura seleccionada
                string cultura = string.IsNullOrEmpty(TMSettings.Textos.CULTURE) != true ? TMSettings.Textos.CULTURE : TMSettings.UsuarioSettings.IDIOMA;
                List<Texto> textosCultura = textos.Where<Texto>(txt => txt.Cultura.Equals(cultura)).ToList<Texto>();
                if (textosCultura.Any() == false)
                {   //Si no hay textos es porque se ha actualizado la lista de textos en el APP y todos los textos que teniamos de estar desfasados.
                    //Se han de actualizar por los que tenemos en la App
                    var _listaTextos = DatabaseInitializer.Instance.Textos;
                    //Al querer actualizar no sabemos el idioma del MSettings, ya que no hay ningún texto y, por defecto se guarda en español.
                    SettingsHelpers.VolcadoDeTextosASettings(_listaTextos, "es");
                }
                else
                { 
                    //Si hay textos en el idioma por defecto o seleccionado volcamos ambos idiomas
                    SettingsHelpers.VolcadoDeTextosASettings(textosCultura, cultura);
                }
            }
        }

        public Texto FindByTextId(string id)
        {
            Texto txt = FirstOrDefault(text => text.Id.Equals(id));

            return txt;
        }

        public Texto FindByCulture(string id, string culture)
        {

            Texto txt = FirstOrDefault(text => text.Id.Equals(id) && text.Cultura.Equals(culture));

            return txt;

        }

        public async Task<Texto> FindByTextIdAsync(string id)
        {
            Texto txt = await FirstOrDefaultAsync(text => text.Id.Equals(id));

            return txt;
        }

        public async Task<Texto> FindByCultureAsync(string id, string culture)
        {
            Texto txt = await FirstOrDefaultAsync(text => text.Id.Equals(id) && text.Cultura.Equals(culture));

            return txt;
        }

        public async Task<IEnumerable<Texto>> GetByCultureAsync(string culture)
        {
            return (await SelectAsync(text => text.Cultura.Equals(culture))).ToList();
        }

        public async Task DeleteRecordsByCultureAsync(string culture)
        {
            IEnumerable<Texto> actualTextos = await SelectAsync(text => text.Cultura.Equals(culture));

            await DeleteBulkAsync(actualTextos);
        }
    }
}
