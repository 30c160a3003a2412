/*
 * Autofac module that registers the SecurOs driver entity as one shared instance under all the
 * interfaces it implements.
 */
using Autofac;

namespace SecurOs.Module
{
    public class Registration : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            builder.RegisterType<SecurOsDriverEntity>()
                .AsImplementedInterfaces()
                .SingleInstance();
        }
    }
}
