namespace Assets.SyleLin.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MsgPack;
    using Assets.SyleLin.Engine;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("MsgPack.Serialization.CodeDomSerializers.CodeDomSerializerBuilder", "0.6.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DynamicListUMDEventPackageSerializer : MsgPack.Serialization.MessagePackSerializer<System.Collections.Generic.List<Assets.SyleLin.Engine.UMDEventPackage>>
    {
        
        private readonly MsgPack.Serialization.MessagePackSerializer<Assets.SyleLin.Engine.UMDEventPackage> _umdEventPackageSerializer;

        public DynamicListUMDEventPackageSerializer(MsgPack.Serialization.SerializationContext context) : 
                base(context)
        {
            context.Serializers.Register(new DynamicUMDEventPackageSerializer(context));
            this._umdEventPackageSerializer = MsgPack.Serialization.MessagePackSerializer.Get<Assets.SyleLin.Engine.UMDEventPackage>(context);
        }
        
        protected internal override void PackToCore(MsgPack.Packer packer, System.Collections.Generic.List<UMDEventPackage> objectTree)
        {
            packer.PackArrayHeader(objectTree.Count);
            for (int i = 0; (i < objectTree.Count); i = (i + 1))
            {
                this._umdEventPackageSerializer.PackTo(packer, objectTree[i]);
            }
        }
        
        protected internal override System.Collections.Generic.List<UMDEventPackage> UnpackFromCore(MsgPack.Unpacker unpacker)
        {
            System.Collections.Generic.List<UMDEventPackage> result = new System.Collections.Generic.List<UMDEventPackage>();
            if (unpacker.IsArrayHeader)
            {
                int unpacker_itemsCount = MsgPack.Serialization.UnpackHelpers.GetItemsCount(unpacker);
                for (int i = 0; (i < unpacker_itemsCount); i = (i + 1))
                {
                    UMDEventPackage _item = null;
                    if ((unpacker.Read() == false))
                    {
                        throw MsgPack.Serialization.SerializationExceptions.NewMissingItem(i);
                    }
                    MsgPack.Unpacker subTreeUnpacker = unpacker.ReadSubtree();
                    try
                    {
                        _item = this._umdEventPackageSerializer.UnpackFrom(subTreeUnpacker);
                    }
                    finally
                    {
                        if ((subTreeUnpacker != null))
                        {
                            subTreeUnpacker.Dispose();
                        }
                    }
                    result.Add(_item);
                }
            }
            return result;
        }
    }
}
